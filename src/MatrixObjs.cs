/*
 * Keeps a fixed-size grid of scene objects with at least one empty cell, and moves grid cells and
 * world positions together. A constructor fixes the grid size, either as given or counted from
 * distinct object positions, and Init places the objects into cells by array order. GetObject and
 * SetObject guard all grid access. GetFreeDir finds the empty neighbour of a cell and the world
 * distance to it, and Remix uses these to shuffle by repeated slides into the empty cell.
 * SwitchObjects swaps two occupied cells.
 */
using UnityEngine;
using System.Collections;

public class MatrixObjs
{
    /// <summary>
    /// Indexed [column, row]; null marks an empty cell.
    /// </summary>
    GameObject[,] matrix = null;
    int nx=0;
    int ny=0;

    /// <summary>
    /// Grid width is the number of distinct x positions and height the number of distinct y
    /// positions, compared as exact floats. For example, eight tiles of a 3x3 board with one corner
    /// missing still give 3 and 3. Positions only set the size; Init then places the objects in
    /// array order.
    /// </summary>
    public MatrixObjs(GameObject[] objs)
    {
        ArrayList al = new ArrayList();
        ArrayList lb = new ArrayList();
        foreach (GameObject o in objs)
        {
            float px = o.transform.position.x;
            float py = o.transform.position.y;
            int n = -1;
            if (al.Count > 0)
            {
                for (int i = 0; i < al.Count; i++)
                    if ((float)al[i] == px)
                    {
                        n = i;
                        break;
                    }
            }
            if (n < 0)
                al.Add(px);

            n = -1;
            if (lb.Count > 0)
            {
                for (int i = 0; i < lb.Count; i++)
                    if ((float)lb[i] == py)
                    {
                        n = i;
                        break;
                    }
            }
            if (n < 0)
                lb.Add(py);
        }
        Init(al.Count, lb.Count, objs);
    }
    public MatrixObjs(int nx, int ny, MonoBehaviour[] items)
    {
        GameObject[] objs = new GameObject[items.Length];
        for (int k = 0; k < objs.Length; k++)
            objs[k] = items[k].gameObject;
        Init(nx, ny, objs);
    }
    public MatrixObjs(int nx, int ny, GameObject[] objs)
    {
        Init(nx, ny, objs);
    }
    public void Init(int nx, int ny, GameObject[] objs)
    {
        this.nx = nx;
        this.ny = ny;
        matrix = new GameObject[nx, ny];
        for (int numObj = 0; numObj < objs.Length; numObj++)
        {
            // Placement is row-major: with nx=3, object 7 goes to row 7/3=2, column 7-6=1. Objects
            // beyond nx*ny fail the bound check and are left out.
            int jy = Mathf.FloorToInt(numObj / nx);
            int ix = numObj - (jy * nx);
            if(ix<nx && jy < ny)
            matrix[ix, jy] = objs[numObj];
            
        }
        Debug.Log("matrix size = " + nx + " : " + ny);
    }
    public GameObject GetObject(int x, int y)
    {
        // Out-of-range coordinates read as an empty cell, so neighbour lookups elsewhere need no
        // bounds tests of their own.
        if (x < 0 || y < 0 || x >= nx || y >= ny)
            return null;
        return matrix[x, y];
    }
    public void SetObject(int x, int y, GameObject obj)
    {
        if (x < 0 || y < 0 || x >= nx || y >= ny)
            return;
        matrix[x, y] = obj;
    }
    /// <summary>
    /// Only two occupied cells are swapped, and both the grid entries and the world positions are
    /// exchanged so they stay consistent.
    /// </summary>
    public void SwitchObjects(int x1, int y1, int x2, int y2)
    {
        GameObject o1 = GetObject(x1, y1);
        GameObject o2 = GetObject(x2, y2);
        if (o1 != null && o2 != null)
        {
            SetObject(x1, y1, o2);
            SetObject(x2, y2, o1);
            Vector3 p = o1.transform.position;
            o1.transform.position = o2.transform.position;
            o2.transform.position = p;
        }
    }
    /// <summary>
    /// Linear scan. An object that is not in the grid yields (-1,-1), which the range check in
    /// GetFreeDir turns into a zero direction.
    /// </summary>
    public Vector2 GetPos(GameObject obj)
    {
        int x=-1;
        int y=-1;
        for (int j = 0; j < nx; j++)
            for (int i = 0; i < ny; i++)
            {
                if (GetObject(j, i)== obj)
                {
                    x = j;
                    y = i;
                    break;
                }
            }
        return new Vector2(x,y);
    }
    public Vector2 GetFreeDir(GameObject obj)
    {
        Vector2 p = GetPos(obj);
        return GetFreeDir((int)p.x, (int)p.y);
    }

    public Vector2 GetFreeDir(int x, int y)
    {
         // Each empty neighbour found overwrites dir, so when several are empty the last check
         // wins: y-1, then y+1, then x-1, then x+1. Grid row y+1 maps to world direction (0,-1),
         // so rows run downward on screen.
         Vector2 dir = Vector2.zero;
        if (x < 0 || y < 0 || x >= nx || y >= ny)
            return dir;
        if (x < nx-1 && GetObject(x + 1, y) == null)
            dir = new Vector2(1, 0);
        if (x > 0 && GetObject(x - 1, y) == null)
            dir = new Vector2(-1, 0);
        if (y < ny-1 && GetObject(x, y + 1) == null)
            dir = new Vector2(0, -1);
        if (y > 0 && GetObject(x, y - 1) == null)
            dir = new Vector2(0, 1);

        // The unit direction is scaled to the world distance to the empty cell, measured from an
        // object in that cell's row or column, since the cell itself has no object. Example: the
        // object at (1,1) sits at world (2,-2) and cell (1,2) is empty, so dir=(0,-1) and j1=2.
        // The object at (2,2) is at (4,-4), so pk becomes (2,-4) and the result is (0,-2). Without
        // a reference object, pk stays pz and the result is zero.
        if (dir != Vector2.zero)
        {
            Vector2 pz = GetObject(x, y).transform.position;
            Vector2 pk = pz;
            int i1 = x + (int)dir.x;
            // dir.y is negated back to get the grid row of the empty cell.
            int j1 = y - (int)dir.y;
            if (i1 == x)
            {
                GameObject o1 = GetObject(x + 1, j1);
                if (o1 == null)
                    o1 = GetObject(x - 1, j1);
                if (o1 != null)
                {
                    pk = o1.transform.position;
                    pk.x = pz.x;
                }
            }
            if (j1 == y)
            {
                GameObject o1 = GetObject(i1, y + 1);
                if (o1 == null)
                    o1 = GetObject(i1, y - 1);
                if (o1 != null)
                {
                    pk = o1.transform.position;
                    pk.y = pz.y;
                }
            }
            dir = dir * (pk - (Vector2)pz).magnitude;
        }

        return dir;
    }

    /// <summary>
    /// A cell can move only when it holds an object and has an empty neighbour.
    /// </summary>
    bool IsMovable(int x, int y)
    {
        if (GetObject(x, y) != null)
        {
            if (GetFreeDir(x, y) != Vector2.zero)
                return true;
        }
        return false;
    }
    Vector2 GetRandomPos(int x, int y)
    {
        // The integer Range gives 0 to 4, so the start angle is one of the four axis directions (4
        // and 0 coincide). Rounded cos and sin pick a neighbour, and each retry turns a quarter,
        // so all four neighbours are tried before falling back to (x, y).
        float r = Random.Range(0, 5) * Mathf.PI / 2;
        for (int n = 0; n < 4; n++)
        {
            int xr = Mathf.RoundToInt(x + Mathf.Cos(r));
            int yr = Mathf.RoundToInt(y + Mathf.Sin(r));
            if (IsMovable(xr, yr))
            {
                return new Vector2(xr, yr);
            }
            r += Mathf.PI / 2;
        }
        return new Vector2(x, y);
    }
    public void Remix()
    {
        // Finds the empty cell. If several are empty, the last one in scan order is used, and
        // (0,0) if none is.
        int px = 0;
        int py = 0;
        for (int j = 0; j < nx; j++)
        {
            for (int i = 0; i < ny; i++)
            {
                if (GetObject(j, i) == null)
                {
                    px = j;
                    py = i;
                }
            }
        }
        // Between 2N and 2.5N slides for N cells, e.g. 32 to 40 on a 4x4 grid.
        int count = Mathf.FloorToInt(Random.Range(nx * ny * 2, nx * ny * 2.5f));
        Debug.Log("mix count=" + count);
        // Each step slides a movable neighbour of the empty cell into it, and the emptied cell
        // becomes the new hole. A step whose neighbour cannot move changes nothing.
        for (int n = 0; n < count; n++)
        {

            Vector2 p = GetRandomPos(px, py);
            int x = (int)p.x;
            int y = (int)p.y;
            GameObject obj = GetObject(x, y);
            Vector2 dir = GetFreeDir(x, y);
            if (obj != null && dir != Vector2.zero)
            {
                // With a single empty cell, the neighbour's free direction points at the hole and
                // is in world units, so this puts the object on the hole's position.
                obj.transform.position += (Vector3)dir;
                SetObject(x, y, null);
                SetObject(px, py, obj);
                px = x;
                py = y;
            }
        }
    }
	public override string ToString()
	{
		// Writes one line per grid row, listing object names or null across the columns; the
		// closing bracket follows the last row.
		string str = "matrix[\n";
		for (int j = 0; j < ny; j++)
		{
			for (int i = 0; i < nx; i++)
			{
				string strObj = "null";
				GameObject obj = GetObject(i, j);
				if (obj != null)
					strObj = obj.name;
				str += strObj;
				if (i < nx - 1)
					str += ", ";
			}
			str += "\n";
			if (j == ny - 1)
				str += "]";
		}
		return str;
	}
}
