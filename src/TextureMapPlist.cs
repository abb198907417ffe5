/*
 * Holds the table parsed from one plist file and turns the entries of its "frames" sub-table into
 * TextureMapItem objects. Call init first: it records the file name and parses the file into
 * hashTable once. After that, getItem and getItemList read "frames", and both return null while no
 * table has been parsed.
 */
using System;
using System.Collections;
using UnityEngine;

public class TextureMapPlist {
	private string plistFileName;
	private Hashtable hashTable ;

	private void Awake(){
	}

	/// <summary>
	/// A null name only logs. The name and the table both stay unset, so every later lookup returns
	/// null.
	/// </summary>
	public void init(string plistFileName){//only call once before load()
		if(plistFileName!=null){
			this.plistFileName = plistFileName;

			load(plistFileName);
		}else{//for test
			Debug.Log("------ TextureMapPlist: flistFileName == NULL");
		}
		
		
	}

	private void load(string filename){//only call one time
		if(hashTable==null){

			// The ref argument lets the parser fill hashTable. Because of the null check above,
			// repeated calls keep the first parsed table.
			PListManager.ParsePListFile(filename,ref  hashTable);
		}
	}
	//-------------
	private Hashtable searchHashTable(){
		
		Hashtable ht=null;
		UnityEngine.Object[] objs = UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		foreach(GameObject temp in objs){
			
			SpriteTextureMap2D spr = temp.GetComponent<SpriteTextureMap2D>();
			
			if(spr!=null){
				Debug.Log("~~~"+spr.name);
				TextureMapPlist aTexMap = spr.getTexMap();
				
				if(aTexMap!=null){
					Debug.Log("~~~~~~"+aTexMap.getPlistFileName() +" : "+ aTexMap.getHashTable()	);
					// Later matches overwrite earlier ones, so the last component found with the
					// same file name and a parsed table supplies the result. The method returns
					// null when nothing matches.
					if(aTexMap.getPlistFileName() == plistFileName && aTexMap.getHashTable()!=null){
						ht = aTexMap.getHashTable();
					}
				}
			}
		}
		if(ht!=null){
			Debug.Log("~~~~~~~~~ found: "+ht["pageG-m0.png"]);
		}else{
			Debug.LogWarning ("~~~~~~~ not found");
		}
		return ht;
	}
	public Hashtable getHashTable(){
		return hashTable;
	}
	public string getPlistFileName(){
		return plistFileName;
	}
	//-------------
	public TextureMapItem[] getItemList(){
		ArrayList al = new ArrayList();

		TextureMapItem[] titem =null;

		if(hashTable==null){
			Debug.Log("--------- TextureMapPlist: getItemList: hashTable == null");
		}
		if(hashTable!=null){

			Hashtable htEntries =(hashTable["frames"]) as Hashtable;

			if(htEntries==null){
				Debug.Log("--------- TextureMapPlist: getItemList: hash == null");
			}else{



				
				// Hashtable key order is unspecified, so the returned items come in no fixed
				// order.
				foreach(object key in  htEntries.Keys){
					
					
					// Each key goes back through getItem, which looks up "frames" again. A key
					// whose entry is not a Hashtable adds a null element.
					al.Add(getItem(key.ToString()));
				}
			}


		}

		// An empty or missing frames table gives null, not an empty array.
		if(al.Count>0){
			titem = new TextureMapItem[al.Count];
			for(int i =0;i<al.Count;i++){
				titem[i]  = (TextureMapItem) al[i];
			}
		}
		return titem;
	}
	public TextureMapItem getItem(string itemName){
		TextureMapItem ti = null;
		
		if(hashTable==null){

			Debug.Log("--------- TextureMapPlist: getItem: hashTable == null, itemName="+ itemName 
			                 +" in plistFileName="+plistFileName);
		}
		if(hashTable!=null && itemName!=null){
			
			Hashtable htEntries = (hashTable["frames"]) as Hashtable;
			// A missing frames table, or a name whose entry is not a Hashtable, yields null
			// instead of throwing.
			Hashtable htItemData = htEntries != null ? htEntries[itemName] as Hashtable : null;

			if(htItemData!=null){
				ti = new TextureMapItem();
				ti.init ( itemName,htItemData); 
			}
			
		}
		return ti;
	}
}
