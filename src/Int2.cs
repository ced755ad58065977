/*
 * An integer grid coordinate with value equality, so it can serve as a dictionary key and list
 * element in the pathfinder's search.
 */
using System;
using UnityEngine;

public struct Int2
{
	public int x;
	public int y;

	public Int2(int x, int y)
	{
		this.x = x;
		this.y = y;
	}


	static public bool operator ==(Int2 a, Int2 b)
	{
		return a.x == b.x && a.y == b.y;
	}



	static public bool operator !=(Int2 a, Int2 b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		if (obj == null || !GetType().Equals(obj.GetType()))
			return false;

		Int2 other = (Int2)obj;
		// Compares the fields directly, matching the == operator.
		return x == other.x && y == other.y;      
	}

	public Int2 Add(int x, int y)
	{
		// Returns a new offset value and leaves this one unchanged.
		return new Int2(this.x + x, this.y + y);
	}

	public Vector2 Vector2
	{
		get
		{
			return new Vector2(x, y);
		}
	}

	public static float Distance(Int2 a, Int2 b)
	{
		// Euclidean distance, so orthogonal neighbours are 1 apart.
		return Vector2.Distance(a.Vector2, b.Vector2);
	}
    
    public override int GetHashCode()
    {
        // Equal coordinates give equal sums, which keeps the hash consistent with Equals.
        return x.GetHashCode() + y.GetHashCode();
    }

}
