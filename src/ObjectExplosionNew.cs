/*
 * Explodes into child pieces and can pad the children up to pieceCount with extra pieces, built
 * once in Init. The extra pieces are either sprites made from pieceNames or copies of randomly
 * chosen existing children. explode runs only when the delay has passed and no explosion is
 * active. It detaches every piece, strips the piece's other TouchObject components, attaches an
 * ObjectFallSimple with a velocity and starts it. When pieces are not destroyed, each one that
 * finishes calls onPieceFinish. When the count reaches the number of pieces, restoreExplosion puts
 * them back hidden at the centre and clears the flags, so the object can explode again.
 */
using System.Collections.Generic;
using UnityEngine;


/** Объект. Взрывается на куски объектов на графической сцене
 * В ыкачестве кусков используются дочерние объекты
 */
public class ObjectExplosionNew : ObjectExplosion
{
	/// <summary>
	/// Picture names for the extra sprite pieces. ".png" is appended when the name lacks it.
	/// </summary>
	public string[] pieceNames;
	/** Количество кусков объёкта. 
	 * -1 - количество кусков равно количеству дочерних объектов
	 */
	public int pieceCount = -1;
	
	public bool destroyOnExplode = true;
	public bool hideOnAwake = false;
	
	/// <summary>
	/// Cached in Init. It is disabled when a tap explodes the object and enabled again in
	/// restoreExplosion.
	/// </summary>
	private Collider collider;
	/// <summary>
	/// The existing children come first, then the added pieces.
	/// </summary>
	private GameObject[] childs = null;
	/// <summary>
	/// Blocks a second explode until restoreExplosion clears it.
	/// </summary>
	private bool activated = false;
	
	private int completeCount = 0;
	
	protected override void Init() 
	{
		collider = GetComponent<Collider>();
		initChilds();
		if (hideOnAwake) {
			gameObject.SetActive(false);
		}
	}
	
	private void initChilds() 
	{
		GameObject[] dublicatedChilds = GetChilds();
		GameObject[] pieces = null;

		// Padding happens only when pieceCount exceeds the current child count, and the default -1
		// never does. For example, 3 children with pieceCount 8 adds 5 pieces.
		if (pieceCount > transform.childCount) 
		{
			if (pieceNames != null && pieceNames.Length > 0) {
				int pieceCountNew = pieceCount - transform.childCount;
				pieces = createChilds(pieceNames, pieceCountNew);

			} else {
				// The copies are made after the existing children were read, so they reach childs
				// only through pieces.
				pieces = dublicateChilds(pieceCount - transform.childCount);
			}
			
		}
		if (dublicatedChilds!=null && pieces!=null) {
			childs = new GameObject[dublicatedChilds.Length + pieces.Length];
			dublicatedChilds.CopyTo(childs, 0);
			pieces.CopyTo(childs, dublicatedChilds.Length);
		} else {
			if (dublicatedChilds!=null) {
				childs=dublicatedChilds;
			} else {
				childs=pieces;
			}
		}
	}
	
	private GameObject[] dublicateChilds(int count) 
	{
		GameObject[] pieces = new GameObject[count];
		Randomizer rand = new Randomizer(transform.childCount);
		
		for(int i = 0; i < count; i++) 
		{
			GameObject child = transform.GetChild(rand.GetRandom()).gameObject;
			// Each copy keeps the world position and rotation of its source child. It is then
			// parented under this object and gets its index appended to its name.
			pieces[i] = Instantiate(child, child.transform.position, child.transform.rotation) as GameObject;
			pieces[i].transform.parent = transform;
			pieces[i].name += i.ToString();
			
			RedrawSprite(pieces[i]);
		}
		return pieces;
	}
	
	private GameObject[] createChilds(string[] pieceNames, int pieceCount) 
	{
		GameObject[] pieces = null;
		if (pieceCount > 0) 
		{
			// All created sprites share this object's renderer material.
			Material mat = gameObject.GetComponent<Renderer>().material; 
			pieces = new GameObject[pieceCount];
			Randomizer rand = new Randomizer(pieceNames.Length);
			for (int i = 0; i < pieces.Length; i++) 
			{
				int num = rand.GetRandom();
				string name = pieceNames[num];
				if (!name.Contains(".png")) 
				{
					name += ".png";
				}
				// The sprite loads the picture name with ".png", while the object is named after
				// the raw entry plus the index.
				pieces[i] = ResourceManager.createSprite(mat, name, pieceNames[num] + "-"+i.ToString());
				pieces[i].transform.parent = transform;
				pieces[i].transform.localPosition = Vector3.zero;
				// Hidden until generatePieces activates it.
				pieces[i].SetActive(false);
			}
		}
		return pieces;
	}
	
	/// <summary>
	/// Linear search by instance ID. It returns null for an id that is not one of the pieces, and
	/// onPieceFinish ignores such calls.
	/// </summary>
	private GameObject getChild(int id) 
	{
		foreach (GameObject obj in childs) {
			if (obj.GetInstanceID() == id) {
				return obj;
			}
		}
		return null;
	}
	
	private void restoreExplosion() 
	{
		activated = false;
		isActivated = false;
		completeCount = 0;
		if (collider != null)  
		{
			collider.enabled = true;
			
		}
		foreach (GameObject obj in childs) {
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(false);
			
		}
		if (hideOnAwake) {
			gameObject.SetActive(false);
		}
	}
	
	private void onPieceFinish(int id) 
	{
		GameObject piece = getChild(id);
		if (piece != null) 
		{
			completeCount ++;
			if (completeCount >= childs.Length) 
			{
				restoreExplosion();
			}
		}
	}
	
	/// <summary>
	/// Destroys every TouchObject component on obj except those whose instance ID matches one of
	/// objBases.
	/// </summary>
	private void clearObject(GameObject obj, ObjBase[] objBases) 
	{
		TouchObject[] components = obj.GetComponents<TouchObject>();
		if (components != null) 
		{
			for (int i = 0; i < components.Length; i++) 
			{
				bool clear = true;
				foreach(ObjBase objBase in objBases) 
				{

					if (components[i].GetInstanceID() == objBase.GetInstanceID()) 
					{
						clear = false;
					}
				}
				if (clear) 
				{
					Destroy(components[i]);
				}
			}
		}
	}

	#region разброс
	protected override void generatePieces(Vector3 srcPos) 
	{
		for (int i = 0; i < childs.Length; i++) 
		{
			//настройка объекта
			GameObject pieceObj = childs[i];
			
			// While the piece is still a child of this object, this puts it on the centre. After
			// reparenting, the impulse below is then zero, so the random direction is used.
			pieceObj.transform.localPosition = Vector3.zero;
			
			ObjectFallSimple pieceComponent = pieceObj.GetComponent<ObjectFallSimple>();
			if (pieceComponent==null) {
				pieceComponent = pieceObj.AddComponent<ObjectFallSimple>();
			}
			
			// Keeps this component and the piece's fall component; other touch behaviours copied
			// from children are removed.
			clearObject(pieceObj, new ObjBase[]{this, pieceComponent});
			
			if (spin == SpinType.ROTATE) 
			{
			pieceComponent.addTorque(getTorqueSpeed());
		}
		
		
		pieceObj.transform.parent = getParent();
		// Needed because created sprites and restored pieces are inactive.
		pieceObj.SetActive(true);
		
		Vector3 impulse = (pieceObj.transform.position - transform.position).normalized;
		if (impulse.magnitude==0) {
			impulse = new Vector3(Random.Range(-1f,1f), Random.Range(-1f,1f)).normalized;
		}
		pieceComponent.addVelocity(impulse*Random.Range(pieceSpeed/2 , pieceSpeed));
		pieceComponent.spin=spin;
		pieceComponent.lifeTime=pieceLifeTime*(1f+Random.Range(-0.1f, 0.1f));
		pieceComponent.accelerationRate=1000;
		pieceComponent.killOnFinish=destroyOnExplode;
		// The finish callback is wired only when pieces survive. With destroyOnExplode, nothing
		// counts completions, so restoreExplosion is not reached from here.
		if (!destroyOnExplode) {
			pieceComponent.onKillAction = onPieceFinish;
		}

		pieceComponent.StartFall();
		
	}
			
	}

	#endregion
	protected override void onExplodeComplete() 
	{
		Debug.Log(this.name + " complete");
		// Completion only clears toKill, so this object is kept for the next explosion.
		toKill = false;
		
	}
	
	protected override void explode(Vector3 pos) 
	{
		if (Time.time-tapTime >= delay && !activated) {
			tapTime = Time.time;
			activated = true;
			createCrashSprite(transform.position);
			generatePieces(pos);
			if (explodeOnTap && collider!=null) {
				collider.enabled = false;
			}
		}
	}
}
