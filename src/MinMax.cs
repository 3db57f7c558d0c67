/*
 * A serializable pair of float bounds, min and max, kept as plain fields.
 */
using System;

[Serializable]
public class MinMax {
	public float min;
	public float max;
}
