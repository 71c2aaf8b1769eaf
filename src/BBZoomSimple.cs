/*
 * Builds a pyramid of tile sets under this object and periodically shows the set that suits the
 * object's current scale. Set s holds 4^(maxTilesetNumber−s) tiles, each scaled
 * 1/2^(maxTilesetNumber−s), so every set covers the same square. Every fifth FixedUpdate, the x
 * scale is mapped to a set index and, on change, each BBZoomTile is told which set to show. Tiles
 * whose texture went missing are destroyed at that point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BBZoomSimple : MonoBehaviour {

	public float startScalePortrait = 3.0f;

    public float startScaleLandscape = 5.0f;
	
	private float zDepth;

	public GameObject cullingVolume;

	public GameObject tilePrefab;
	public GameObject placeHolderTile;

	public int maxTilesetNumber = 4;

	/// <summary>
	/// Tracks the set last passed to changeScale, so periodicScaleCheck only redraws when the
	/// chosen set differs.
	/// </summary>
	private int currentTileSet = 4;

	public float transitionScale = 1.5f;

	/// <summary>
	/// Counts FixedUpdate ticks down to the next scale check, which resets it to 5.
	/// </summary>
	private int counter = 5;

	ArrayList allTiles = new ArrayList();

	ArrayList cullTiles = new ArrayList();

	// Use this for initialization
	void Start () {
		zDepth = gameObject.transform.position.z;

		// All sets are created up front, with every renderer off. changeScale then turns on only
		// the matching set, before the starting scale is applied.
		for(int i = 0; i<=maxTilesetNumber; i++){
			addTilesForSet(i);
		}

		changeScale(maxTilesetNumber);

		placeHolderTile.SetActive(false);

		if(BBGameScreen.Width() > BBGameScreen.Height()){
			transform.localScale = new Vector3(startScaleLandscape, startScaleLandscape, 1);
		} else {
			transform.localScale = new Vector3(startScalePortrait, startScalePortrait, 1);
		}

		periodicScaleCheck();
	}

	private void FixedUpdate(){
		counter--;

		if(counter <= 0){
			periodicScaleCheck();
			counter = 5;
		}
	}
	
	/// <summary>
	/// Maps x scale to a set by doubling a threshold from 1.5. With maxTilesetNumber 4: below 1.5
	/// gives 4, below 3 gives 3, below 6 gives 2, below 12 gives 1, and anything else gives 0. For
	/// example, the landscape start scale of 5 fails 1.5 and 3 but passes 6, so set 2 is chosen.
	/// </summary>
	private void periodicScaleCheck(){
		float checkScale = 1.5f;
		int scaleIndex = maxTilesetNumber;

		int transitionTarget = -1;

		float currentScale = gameObject.transform.localScale.x;

		if(currentScale < checkScale){ //wait there might be resolution we're transitioning from
			transitionTarget = maxTilesetNumber;
		}

		while(transitionTarget < 0 && scaleIndex > 0){
			checkScale *= 2;
			scaleIndex--;
			if(currentScale < checkScale){
				transitionTarget = scaleIndex;
			}
		}

		if(scaleIndex != currentTileSet){
			changeScale(scaleIndex);
		}
	}
	
	/// <summary>
	/// Tiles with no texture, because loadMyTexture cleared it after a failed load, are gathered
	/// rather than shown. They are destroyed after the loop, since removing them from allTiles
	/// while it is being enumerated would throw.
	/// </summary>
	private void changeScale(int destinationSet){
		currentTileSet = destinationSet;

		foreach(BBZoomTile bzt in allTiles){
			if(bzt.hasResource()){
	        	bzt.showTexture(currentTileSet);
			} else {
				cullTiles.Add(bzt);
			}
	    }

		if(cullTiles.Count > 0) cullDeadTiles();
	}

	private void cullDeadTiles(){
		foreach(BBZoomTile bzt in cullTiles){
			Destroy(bzt.gameObject);
			allTiles.Remove(bzt);
		}
		cullTiles.Clear();
	}

	/// <summary>
	/// Lays out the set's tiles column by column, left to right and each column top to bottom,
	/// centred on this object. For example, with max 4 and set 2: scale 0.25, 16 tiles, 4 per row,
	/// x from −0.375 to 0.375 and y from 0.375 down to −0.375, offset by the object's position.
	/// </summary>
	private void addTilesForSet(int tileSet){
		float newScale = 1;
		int tilesetTileCount = 1;

		for(int i = maxTilesetNumber; i>tileSet; i--){
			newScale /= 2;
			tilesetTileCount *= 4;
		}

		float currentZ = zDepth;
		
		int tileIndex = 0;

        int oneRow = (int)(1f / newScale);
        float unitSize = 1f / oneRow;
        float currentColumn = unitSize * (oneRow/-2f) - unitSize/2;
		float currentRow = unitSize * (oneRow/2f) - unitSize/2;
		currentColumn += transform.position.x;
		currentRow += transform.position.y;

        int columnCount = -1;
        int rowCount = 0;

		for (tileIndex = 0; tileIndex < tilesetTileCount; tileIndex++) {
			// At the start of each column, the row resets to the top and x advances one unit. This
			// is why the column start is placed one unit left of the first column.
			if(tileIndex % oneRow == 0){
				currentRow = unitSize * (oneRow/2f) - unitSize/2;
				currentRow += transform.position.y;
				currentColumn += unitSize;
				rowCount = 0;
				columnCount++;
			}
            
			Vector3 tilePosition = new Vector3(currentColumn, currentRow, currentZ);
			GameObject zoomTile = GameObject.Instantiate(tilePrefab);
			zoomTile.name = "set_" + tileSet + " " + tileIndex + "_" + columnCount + "_" + rowCount;
			// The negative y scale flips each tile vertically.
			zoomTile.transform.localScale = new Vector3(newScale, -newScale, 0.1f);
			zoomTile.transform.position = tilePosition;
			zoomTile.transform.parent = gameObject.transform;
			var tileComponent = zoomTile.AddComponent<BBZoomTile>();
			// The resource name is the configured tiledMapPath followed by set, column and row,
			// matching the tile's name.
			tileComponent.resourcePath = "" +
                                         ConfigManager.instance.stringForKey("tiledMapPath") +
                                         "_" + tileSet + "_" + columnCount + "_" + rowCount;
			tileComponent.tileSet = tileSet;
			tileComponent.cullingVolumeBounds = cullingVolume.GetComponent<Renderer>().bounds;
			allTiles.Add(tileComponent);

			zoomTile.GetComponent<Renderer>().enabled = false;

			currentRow -= unitSize;
			rowCount++;
		}
	}

	public int getTileCount(){
		return allTiles.Count;
	}

	/// <summary>
	/// Out-of-range indexes are logged and return null. Indexes shift as culled tiles are removed
	/// from allTiles.
	/// </summary>
	public GameObject getZoomTile(int index){
		if(index < 0 || index >= allTiles.Count){
			Debug.Log(index + " is an Invalid Zoom Tile Index!");
			return null;
		}
		return (allTiles[index] as BBZoomTile).gameObject;
	}
}
