/*
 * Holds four values of one type, read or written by name or by index 0 to 3 in x, y, z, w order.
 */
using System;

public struct Quad<T>
{
    public T x, y, z, w;

    public Quad(T x, T y, T z, T w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    /// <summary>
    /// Copies the four fields, so for a reference type T both quads share the same objects.
    /// </summary>
    public Quad(Quad<T> rhs)
    {
        x = rhs.x;
        y = rhs.y;
        z = rhs.z;
        w = rhs.w;
    }

    public void Set(T val)
    {
        w = z = y = x = val;
    }

    /// <summary>
    /// Any index outside 0 to 3 throws ArgumentOutOfRangeException on both get and set.
    /// </summary>
    public T this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return x;
                case 1: return y;
                case 2: return z;
                case 3: return w;
                default: throw new System.ArgumentOutOfRangeException();
            }
        }

        set
        {
            switch (index)
            {
                case 0: x = value; break;
                case 1: y = value; break;
                case 2: z = value; break;
                case 3: w = value; break;
                default: throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
