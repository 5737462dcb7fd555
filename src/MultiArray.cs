/*
 * Stores an N-dimensional grid in one flat array, with the first coordinate varying fastest. Get
 * and Set treat a single coordinate as a flat index and map several coordinates through
 * ComputePos; ComputeCoords reverses that mapping.
 */
using UnityEngine;

public class MultiArray<T> {
	private int[] dimensions;
	private T[] array;
	public int linearLength;

	public MultiArray(params int[] dimensions) {
		this.dimensions = dimensions;
		linearLength = Maths.Product(dimensions);
		array = new T[linearLength];
	}
	public void Set(T value, params int[] coords) {
		if(coords.Length==1) {
			array[coords[0]] = value;
		} else {
			int pos = ComputePos(coords);
			array[pos] = value;
		}
	}

	public T Get(params int[] coords) {
		if(coords.Length==1) {
			return array[coords[0]];
		} else {
			int pos = ComputePos(coords);
			return array[pos];
		}
	}
	
/// <summary>
/// For dims {4,3}, coords {2,1} give 2*1 + 1*4 = 6.
/// </summary>
public int ComputePos(int[] coords) {
	int pos = 0;
	int curr = 1;
	for(int i=0;i<coords.Length;i++) {
		pos = pos + curr*coords[i];
		curr = curr * dimensions[i];
	}
	return pos;
}
	/// <summary>
	/// For dims {4,3}, pos 6 gives 6%4 = 2, then 6/4 = 1 and 1%3 = 1, so {2,1}.
	/// </summary>
	public int[] ComputeCoords(int pos) {
		int [] x = new int[dimensions.Length];
		for(int k=0;k<dimensions.Length;k++) {
			x[k] = pos % dimensions[k];
			pos = pos / dimensions[k];
		}
		return x;
	}

	/// <summary>
	/// Dims {4,3} print as "4x3".
	/// </summary>
	public override string ToString ()
	{
		string dims = string.Empty;
		for(int i=0;i<dimensions.Length;i++) {
			if(dims != string.Empty) {
				dims = dims + 'x';
			}
			dims = dims + dimensions[i].ToString();
		}
		return "[MultiArray "+typeof(T)+" "+dims+"]";
	}
}
