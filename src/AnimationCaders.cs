using UnityEngine;

[RequireComponent(typeof(Sprite2D))]
public class AnimationCaders : MonoBehaviour
{
	#region Vars
	
	/// <summary>
	/// Rect of frame zero, captured once in Start; every later frame is offset from it, so it must
	/// be read before Update first changes the sprite.
	/// </summary>
	Rect firstTexCoords;
	/// <summary>
	/// The size of our texture
	/// </summary>
	public Vector2 texSize = new Vector2(512,512);
	/// <summary>
	/// The Number of caders we wish to read, from left to right, up to down.
	/// </summary>
	public int cadersNumber = 1;
	/// <summary>
	/// The padding between the caders, if any.
	/// </summary>
	public int cadersPadding = 2;
	/// <summary>
	/// The speed/framerate of our animation.
	/// </summary>
	public int speed = 10;
	/// <summary>
	/// a simple floating point number saved in order to read our animation from.
	/// </summary>
	float currFloat;
	/// <summary>
	/// Our local reference to our sprite
	/// </summary>
	Sprite2D spr;
	
	#endregion
	
	#region Methods
	
	void Start()
	{
		print("Animation start!");
		spr = this.gameObject.GetComponent<Sprite2D>();
		if(spr != null)
		{
			firstTexCoords = spr.TextureCoords;
			print(spr.name);
		}
		else
			print("no sprite2D!");
	}
	
	void Update ()
	{
		if(spr != null)
		{
			int tempInt = (int)currFloat; //tempInt equals our currFloat int value 

			// Integer division drops any partial frame at the right edge; padding sits between
			// frames, so a row of n frames spans n*width + (n-1)*padding.
			int cadersPerRow = (int)((texSize.x+cadersPadding)/(spr.Size.x+cadersPadding)); //our caders per row "read" by the texture size and then tile sizes.

			int curRow = (int)Mathf.Floor((float)(tempInt/cadersPerRow)); //The current row number. if 2 rows, then this will be 1.

			// Column index within the row, i.e. tempInt modulo cadersPerRow. Example: 512-wide
			// texture, 126-wide frames and padding 2 give 4 per row; frame 6 is row 1, column 2.
			int currentTile = tempInt-cadersPerRow*curRow; //eliminating the effect of the y coords of the tiles.
			 
			float xCord = firstTexCoords.x + currentTile*(spr.Size.x+cadersPadding);
			float yCord = firstTexCoords.y + curRow*(spr.Size.y+cadersPadding); //Si! our controlled yCord.

			float widthCord = firstTexCoords.width;
			float heightCord = firstTexCoords.height;

			spr.TextureCoords = new Rect(xCord,yCord,widthCord,heightCord); //Our function needs texture coords as parameters.

			spr.UpdateMesh();

			// Advances by frames-per-second times elapsed seconds, so speed 10 shows ten frames a
			// second at any display rate.
			currFloat +=speed*Time.deltaTime; 
			//we need the time.deltatime in order of updating the current tile regardles of frames per second,
			// in order to accomplish this we need to modify currFloat according to the actual time passed from the last update.
			//if not modified correctly we could reach frames loss or an unchanged speed rate depending on the framerate.
			//We need a framerate independant animation.
			if(currFloat >= cadersNumber)
				currFloat = 0;
			
			//in one line our method reads Sprite2D TextCoords, but this Rect will be modifyed like:

			// [x,y][width,heigth]
			//as the tiles are read, the next tile will have a modifyed x or y corditate. that's why we need several things.
			//1: the padding (in order to keep the tiles equally speaced at our texture)
			//2: the tile raw (so we can read other Rows on our Texture sprite sheet
			//3: if we are in raw 0, then we need things to be nice and under control.

		}
	}
	
	#endregion
}
