/*
 * Static factory for sprites, digit sprites and tap buttons, backed by two process-wide caches:
 * texture atlases keyed by plist file name and materials keyed by asset name. Every sprite helper
 * ends in createSprite, which builds a mesh object with the material and a SpriteTextureMap2D
 * pointed at a .png picture. Refresh empties both caches so later requests load again.
 */
using UnityEngine;
using System;
using System.Collections;


public class ResourceManager:MonoBehaviour {
	private static ArrayList matList = null;

	public static void Refresh () {
		if (matList!=null) matList.Clear();
		matList = null;
		if (atlasList!=null) atlasList.Clear();
		atlasList = null;
	} 
	private static ArrayList atlasList = null;
	/// <summary>
	/// Scans the whole list and keeps the last atlas with a matching name. On a miss it creates
	/// one, calls init with the name and caches it.
	/// </summary>
	public static TextureMapPlist getAtlas(string atlasName) {
		TextureMapPlist atlas = null;
		if (atlasList != null) {
			for (int i=0; i<atlasList.Count; i++) {
				TextureMapPlist item = atlasList[i] as TextureMapPlist;
				if (item!=null) {
					if (item.getPlistFileName()==atlasName) {
						atlas = item;
					}
				}
			}
		}
		
		if (atlas==null) {
			atlas = new TextureMapPlist();
			atlas.init( atlasName );
			
			if (atlasList==null) {
				atlasList = new ArrayList();
			}
			atlasList.Add(atlas);
		}
		
		return atlas;
	}

	public static Material getMaterial(string matName) {
		Material mat = null;
		if (matList!=null) {
			for (int i=0; i<matList.Count; i++) {
				Material item = matList[i] as Material;
				// Null entries are skipped by the scan, so a failed load is tried again on the
				// next request.
				if (item!=null)
				if (item.name==matName) {
					mat = item;
				}
			}
		}
		
		if (mat==null) {
			string path = "materials/";
			string[] strs = matName.Split('/');
			// A name containing '/' is treated as a full Resources path. A bare name is looked up
			// under materials/, so 'interface' loads 'materials/interface'.
			if (strs.Length>1) path = string.Empty;
			
			mat = Resources.Load(path+matName) as Material;
			
			if (matList==null) {
				matList = new ArrayList();
			}
			matList.Add(mat);
		}
		
		return mat;
	}
	
	public static GameObject createSprite(Material mat, string picName, string objName) {
		GameObject obj = new GameObject();
		
		if (objName!=null) obj.name = objName;
		else {
			// A random suffix from 0 to 999 only lowers the chance of two auto-named sprites
			// sharing a name.
			int objNum = UnityEngine.Random.Range(0,1000);
			obj.name= "SPR-"+picName+"-"+objNum;
		}
		
		if (!picName.Contains(".png")) picName+=".png";
		
		obj.AddComponent<MeshRenderer>();
		obj.AddComponent<MeshFilter>();
		
		obj.GetComponent<Renderer>().sharedMaterial = mat;
		
		obj.AddComponent<SpriteTextureMap2D>();
		SpriteTextureMap2D tm = obj.GetComponent<SpriteTextureMap2D>();
		tm.setPictureName(picName);
		
		return obj;
	}
	
	public static GameObject createSprite(string matName, string picName, string objName) {
		return createSprite( getMaterial(matName), picName, objName );
	}
	public static GameObject createSprite(string matName, string picName) {
		return createSprite(matName, picName, null);
	}
	public static GameObject createNumberSpr(int n) {
		return createNumberSprExtra(n, "num-");
	}
	public static GameObject createNumberSpriteWhite(int n) {
		return createNumberSprExtra(n, "numWhite-");
	}
	public static GameObject createNumberSpriteBrown(int n) {
		return createNumberSprExtra(n, "numBrown-");
	}
	
	
	/// <summary>
	/// Builds digits from least to most significant. Each new digit becomes the parent of the
	/// previous one, which is moved one sprite width to its right, and the most significant digit
	/// is returned as the root. For n=305, i=0 gives 5, i=1 gives 0 and i=2 gives 3, and the loop
	/// stops at 1000; the result is 3 with child 0, whose child is 5. Zero is handled separately
	/// because the loop condition fails for it, and a negative n returns null.
	/// </summary>
	protected static GameObject createNumberSprExtra(int n, string prefix) {
		GameObject gFirst = null;
		Vector3 step = new Vector3(1,0,0);
		
		if (n==0) {
			gFirst = ResourceManager.createSprite("interface",prefix+"0");
		}
		else
		for (int i=0; n>=Mathf.Pow(10, i); i++) {
			float p = Mathf.Pow(10, i+1);
			float val = Mathf.Floor( (n - Mathf.Floor(n/p)*p) / Mathf.Pow(10, i) );
			GameObject gCur = ResourceManager.createSprite("interface",prefix + val);
			
			if (gFirst!=null) {
				gFirst.transform.position = gCur.transform.position + step*PUBLIC.getSpriteSize(gCur).x;
				gFirst.transform.parent = gCur.transform;
			}
			gFirst = gCur;
		}
		
		return gFirst;
	}
	
	public static SpriteNumber2D createSpriteNumber2D(int n,string skinPrefix) {
		GameObject objRoot = new GameObject();
		objRoot.AddComponent<SpriteNumber2D>();
		
		SpriteNumber2D numberPict = objRoot.GetComponent<SpriteNumber2D>();
		numberPict.setPrefixName(skinPrefix);
		numberPict.setValue(n);
		
		return numberPict;
	}
	
	
	public static GameObject createButton(string matName, string picName, string onTapMessage) {
		GameObject go = createSprite(matName,picName);
		
		if (go!=null) {
			go.AddComponent<BoxCollider>();
			go.AddComponent<TouchObject>();
			TouchObject t = go.GetComponent<TouchObject>();
			t.onTapMessage = onTapMessage;
		}
		
		return go;
	}
}
