using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Divides a box into equal cells and stores items by position, for finding the nearest item quickly.
/// </summary>
public class SpatialGrid< T > {
	/// <summary>
	/// One dictionary per cell, mapping each item to its position in the grid's local space.
	/// </summary>
	public Dictionary<T,Vector3>[,,] contents;
	
	public Bounds bounds;
	public Transform transform;
	public float cellSize;
	public IntVector3 divisions;
	
	private int totalItemCount;

	private int numCells;

	public SpatialGrid(Bounds bounds, float cellSize){
		this.bounds = bounds;
		this.cellSize = cellSize;
		// The integer casts floor each count, so a bounds size that is not a multiple of cellSize
		// leaves a partial strip folded into the last cell.
		divisions = new IntVector3(bounds.size/cellSize);
		divisions.x = (int)(bounds.size.x/cellSize);
		divisions.y = (int)(bounds.size.y/cellSize);
		divisions.z = (int)(bounds.size.z/cellSize);
		
		DebugX.Log("new spatial grid: "+divisions+" cellSize:"+cellSize+" bounds.size:"+ bounds.size);
		
		contents = new Dictionary<T,Vector3>[divisions.x,divisions.y,divisions.z];
		// Creates a scene object as the grid frame; positions are converted through it, so moving
		// it moves the grid.
		transform = new GameObject ("Spatial Grid").transform;

		for (int x = 0; x < divisions.x; x++)
			for (int y = 0; y < divisions.y; y++)
				for (int z = 0; z < divisions.z; z++ ) {
					contents [x, y, z] = new Dictionary<T,Vector3> ();

			}
		// Total cell count, used to stop the nearest-item search once every cell has been visited.
		numCells = Maths.Product(divisions.x,divisions.y,divisions.z);
	}
	
	/// <summary>
	/// Attaches the frame to the parent with identity local transform, so local positions match the
	/// parent's space.
	/// </summary>
	public SpatialGrid(Bounds bounds, float cellSize, Transform parentTransform) : this (bounds, cellSize){
		transform.parent = parentTransform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		
	}
	
	public void Add(T item, Vector3 worldPosition){
		Vector3 localPos = transform.InverseTransformPoint(worldPosition);
		AddLocal(item,localPos);
	}
	
	public void AddLocal(T item, Vector3 localPos){
		IntVector3 cell = LocalPosToCellCoords(localPos);
		// Adding the same item twice throws, because the cell dictionary already has that key.
		contents[cell.x,cell.y,cell.z].Add(item,localPos);
		totalItemCount++;
		
	}
		

	public Dictionary<T,Vector3> Get(Vector3 worldPosition){
		IntVector3 cell = WorldPosToCellCoords( worldPosition);
		return contents[cell.x,cell.y,cell.z];
	}

	public IntVector3 WorldPosToCellCoords( Vector3 worldPosition){
		Vector3 local = transform.InverseTransformPoint(worldPosition);
		return LocalPosToCellCoords ( local );
	}
	
	public IntVector3 LocalPosToCellCoords ( Vector3 localPos ){
		float lerpx, lerpy, lerpz;
		lerpx = Mathf.InverseLerp(bounds.min.x,bounds.max.x,localPos.x);
		lerpy = Mathf.InverseLerp(bounds.min.y,bounds.max.y,localPos.y);
		lerpz = Mathf.InverseLerp(bounds.min.z,bounds.max.z,localPos.z);
		// InverseLerp clamps to 0..1, so points outside the bounds map to the edge cells.
		IntVector3 cell = new IntVector3(Mathf.Floor (lerpx*divisions.x),Mathf.Floor(lerpy*divisions.y),Mathf.Floor(lerpz*divisions.z));
		
		// keep the cell inside the grid
		cell.x = Mathf.Min(cell.x,divisions.x-1);
		cell.y = Mathf.Min(cell.y,divisions.y-1);
		cell.z = Mathf.Min(cell.z,divisions.z-1);
		return cell;
	}
	
	/// <summary>
	/// Searches for the nearest "T" type element
	/// to worldPos, starting with the cell at worldPos
	/// </summary>
	/// <returns>
	/// The nearest <see cref="T"/>.
	/// </returns>
	/// <param name='worldPos'>
	/// World position.
	/// </param>
	public T FindNearestItem(Vector3 worldPos){
		
		// start with the items in the cell at worldPos
		Dictionary<T,Vector3> list = Get(worldPos);
		// Copied so candidates from other cells can be added without changing the stored cell.
		Dictionary<T,Vector3> items = new Dictionary<T, Vector3>(list);
		
		// cells already searched
		List<Dictionary<T,Vector3>> searchedCells = new List< Dictionary<T,Vector3>> ();
		// Tracks visited cells by dictionary reference.
		searchedCells.Add(list);
		
		
		if ( items.Count == 0 ){
			// no items were found in that cell
			// so lets find the closest cell containing items from here.
			IntVector3 startCell = WorldPosToCellCoords (worldPos);
			// search radius in cells, grows by 1 each iteration
			float searchRadius = 0;
			
			// continue while the radius is below 100, unsearched cells remain
			// and no items were found
			while(searchRadius < 100 && searchedCells.Count < numCells &&items.Count == 0){
				searchRadius++;
				// reset counts
				int itemCount = 0;
				int cellcount = 0;
				
				//search the entire grid for cells that are within the search radius of the startcell
				for (int x = 0; x < divisions.x; x++)
				for (int y = 0; y < divisions.y; y++)
				for (int z = 0; z < divisions.z; z++ ) {
					// find how far away each cell is
					Vector3 offset = new Vector3(startCell.x-x,startCell.y-y,startCell.z-z);
					float cellDistance = offset.magnitude;
					//check they arent too far away
					if ( cellDistance <= searchRadius ){
						Dictionary<T,Vector3> cellItems =contents [x,y,z];
						// if this cell hasnt been searched yet
						if (!searchedCells.Contains(cellItems)){
							searchedCells.Add(cellItems);
							cellcount ++;
							
							// add the items in that cell to the candidate items
							foreach(KeyValuePair<T,Vector3> kvp in cellItems){
								items.Add(kvp.Key,kvp.Value);
								itemCount ++;
							}
						}
					}
				}
			}
			// still no items, although the grid holds some
			if ( items.Count == 0 && totalItemCount > 0 ){
				DebugX.LogError("Found no items in proximity search, even though there are apparantley "+totalItemCount+ " items in grid");
				return default(T);
			}
		}
		
		// now find the closest of the candidate items
		
		Vector3 local = transform.InverseTransformPoint(worldPos);
		
		// the smallest distance so far
		float smallestMagnitude = float.PositiveInfinity;
		T winner = default(T);
		
		
		foreach ( KeyValuePair< T, Vector3> kvp in items ){
			Vector3 dif= kvp.Value - local; 
			float itemMagnitude = dif.magnitude;
			// The first item wins ties.
			if ( itemMagnitude < smallestMagnitude ){
				smallestMagnitude = itemMagnitude;
				// this is the winner so far..
				winner = kvp.Key;
			}
		}
		
		return winner;
	}
		
	public void DebugShow(Vector3 worldPosition){
		DebugShow(WorldPosToCellCoords(worldPosition));
	}
	
	public void DebugShow(){
		// A cell of -2 matches no grid index, so only the outer wall markers are drawn.
		DebugShow(new IntVector3(-2,-2,-2));
	}
	
	public void DebugShow(IntVector3 showCell){
		// draw all the boxes
		for (int x = 0; x <= divisions.x; x++)
			for (int y = 0; y <= divisions.y; y++)
				for (int z = 0; z <= divisions.z; z++ ){
					// draw all our cell walls!
				
					float localx = bounds.min.x + x*cellSize;
					float localy = bounds.min.y + y*cellSize;
					float localz = bounds.min.z + z*cellSize;
					Vector3 local = new Vector3(localx,localy,localz);
					Vector3 world = transform.TransformPoint(local);
					
					// if its one of our wall points
					if ( x == 0 || y == 0 || z == 0 || x == divisions.x || y == divisions.y || z == divisions.z){
						// draw it as a wall point
						DebugX.DrawMarker(world,Color.magenta,cellSize*0.1f);
					}

					// Marks the eight corners of the chosen cell.
					if ( (x == showCell.x || x == showCell.x+1) && 
					    (y == showCell.y || y == showCell.y+1) && 
					    (z == showCell.z || z == showCell.z+1) ){
						DebugX.DrawMarker(world,new Color(1,0.5f,1),cellSize*0.3f);
					}
					
					// if its our selected cell
					if ( x == showCell.x && y == showCell.y && z==showCell.z){
						Dictionary<T,Vector3> items = contents[x,y,z];
						Color col = new Color(Random.value,Random.value,Random.value);
						foreach ( KeyValuePair<T,Vector3> kvp in items){
							Vector3 loc = kvp.Value;
							Vector3 itemWorld = transform.TransformPoint(loc);
							DebugX.DrawMarker(itemWorld,col,0.01f);
						}
					}
					
				}
	}
}
