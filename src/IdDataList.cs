/*
 * Keeps an array of IdData records keyed by id, grown and shrunk by copying into new arrays, with
 * null standing for the empty list. Add skips ids that are already stored, RemoveAtTime drops
 * records older than a given time, and Compare returns the incoming records whose ids are not yet
 * stored.
 */
using System.Collections;

public class IdDataList {
	private IdData[] list; 


	public IdDataList(){
	}

	/// <summary>
	/// Linear search that returns -1 when the id is absent or the list is null.
	/// </summary>
	public int GetIndex(int id){
		if (list != null) {
			for (int i=0; i<list.Length; i++) {
				if (list[i].id == id) {
					return i;
				}
			}
		}

		return -1;
	}
	
	public float GetTime(int id){
		int i = GetIndex (id);
		if (i >= 0) {
			return list[i].time;
		}

		// Returns -1 for an absent id, which looks the same as a stored time of -1.
		return -1;
	}

	
	public void Add(IdData[] idds){
		if (idds != null) {
			if(list == null){
				// The first batch is taken by reference, and duplicate ids inside it are kept.
				list = idds;
			}else{
				ArrayList vec = new ArrayList();
				foreach (IdData idd in idds) {
					// Only the stored list is checked, so incoming ids {5,5} both get added when 5
					// is not stored yet.
					if(GetIndex(idd.id) < 0){
						vec.Add(idd);
					}
				}
				if(vec.Count > 0){
					IdData[] bufer = new IdData[list.Length + vec.Count];
					list.CopyTo(bufer, 0);
					for(int i=0; i<vec.Count; i++){
						bufer[i + list.Length] = (IdData)vec[i];
					}
					list = bufer;
				}
			}
		}
	}

	/// <summary>
	/// When the id already exists, the stored time is left unchanged.
	/// </summary>
	public void Add(int id, float time){
		IdData idd = new IdData ();
		IdData[] bufer;
		int n;
		
		idd.id = id;
		idd.time = time;

		if(list == null){
			list = new IdData[]{ idd };
		}else{
			//search id
			n = GetIndex(id);
			if(n < 0){
				//same not found
				bufer = new IdData[list.Length + 1];
				list.CopyTo(bufer, 0);
				//add new
				bufer[bufer.Length - 1] = idd;
				//copy
				list = bufer;
			}
		}
	}

	/// <summary>
	/// Keeps records with time at or after the given value. For example, times 1,3,5 with a limit
	/// of 3 keep 3 and 5; when nothing remains the list becomes null.
	/// </summary>
	public void RemoveAtTime(float time){
		if (list == null) {
			return;
		}
		ArrayList vec = new ArrayList ();
		foreach (IdData idd in list) {
			if (idd.time >= time) {
				vec.Add(idd);
			}
		}
		if (vec.Count > 0) {
			list = new IdData[vec.Count];
			for(int i=0; i<vec.Count; i++){
				list[i] = (IdData)vec[i];
			}
		}else{
			list = null;
		}
	}

	public void Remove(int id){
		int n = GetIndex (id);
		if (n >= 0) {
			if (list.Length > 1) {
				IdData[] arr = new IdData[list.Length - 1];
				// Shifts past the removed slot: for ids [a,b,c] and n=1, arr becomes [a,c].
				for (int i=0; i<list.Length - 1; i++) {
					if (i < n) {
						arr [i] = list [i];
					}
					if (i >= n) {
						arr [i] = list [i + 1];
					}
				}
				list = arr;
			} else {
				list = null;
			}
		}
	}

	public void Remove(IdData[] idds){
		if (idds != null) {
			foreach(IdData idd in idds){
				Remove(idd.id);
			}
		}
	}
	
	public void Clear(){
		list = null;
	}

	/// <summary>
	/// Returns idds itself when nothing is stored, and null when idds is null or every id is
	/// already present.
	/// </summary>
	public IdData[] Compare(IdData[] idds){
		if (list == null){
			return idds;
		}

		IdData[] res = null;
		if(idds != null){
			ArrayList arr = new ArrayList();

			foreach(IdData idd in idds){
				if (GetIndex(idd.id) < 0){
					arr.Add(idd);
				}
			}
			
			if (arr.Count > 0){
				res = new IdData[arr.Count];
				for(int i=0; i<arr.Count; i++){
					res[i] = (IdData)arr[i]; 
				}
			}
		}

		return res;
	}

	public IdData[] GetList(){
		// Returns the internal array, so a caller's edits change the list.
		return list;
	}

	public int Count(){
		if (list != null) {
			return list.Length;
		}

		return 0;
	}
}
