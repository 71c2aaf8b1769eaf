/*
 * Shows or hides one zoom tile, loading its texture from Resources only while it belongs to the
 * visible set and overlaps the culling volume. The material's starting texture is kept as a
 * placeholder, and the tile reverts to it when out of the volume. BBZoomSimple calls showTexture
 * on each tile and reads hasResource to find tiles whose load failed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BBZoomTile : MonoBehaviour {
	
	public string resourcePath;
	
	Texture originalTexture;

	public int tileSet;
	public int rowIndex;
	public int columnIndex;

	public Bounds cullingVolumeBounds;

	private bool tileSetActive = false;


	// Use this for initialization
	void Awake () {
		// Captures the material's texture before any load, so periodicCheck can tell whether the
		// real texture still needs loading.
		originalTexture = gameObject.GetComponent<Renderer>().material.mainTexture;
	}

	/// <summary>
	/// Inactive tiles are ignored. A non-matching set hides the tile and clears tileSetActive,
	/// which ends a running periodicCheck at its next wake.
	/// </summary>
	public void showTexture(int setToShow){
		if(!gameObject.activeSelf) return;

		if(setToShow != tileSet){
			gameObject.GetComponent<Renderer>().enabled = false;
			tileSetActive = false;
			return;
		}

		tileSetActive = true;
		gameObject.GetComponent<Renderer>().enabled = true;
        StartCoroutine(periodicCheck());
	}


	/// <summary>
	/// Runs every 0.2 seconds while the set is active. Inside the volume it loads the texture only
	/// while the placeholder is still shown. Outside, it restores the placeholder and hides the
	/// renderer, so re-entering the volume triggers a fresh load.
	/// </summary>
	IEnumerator periodicCheck(){
		while(tileSetActive){
			if(insideCullingVolume()){
				if(this.gameObject.GetComponent<Renderer>().material.mainTexture == originalTexture){
					loadMyTexture();
				}
			} else {
				this.gameObject.GetComponent<Renderer>().material.mainTexture = originalTexture;
                this.gameObject.GetComponent<Renderer>().enabled = false;
			}
			yield return new WaitForSeconds(.2f);
		}
	}

	/// <summary>
	/// Axis-aligned box overlap: the boxes are apart if, on any axis, the distance between centers
	/// exceeds the sum of half-sizes. For example, x centers 0 and 3 with extents 1 and 1.5 give 3
	/// &gt; 2.5, which means outside.
	/// </summary>
	private bool insideCullingVolume(){
        var bounds = gameObject.GetComponent<Renderer>().bounds;
		if (Mathf.Abs(bounds.center.x - cullingVolumeBounds.center.x) > bounds.extents.x + cullingVolumeBounds.extents.x) {
			return false;
		}
		if (Mathf.Abs(bounds.center.y - cullingVolumeBounds.center.y) > bounds.extents.y + cullingVolumeBounds.extents.y) {
			return false;
		}
		if (Mathf.Abs(bounds.center.z - cullingVolumeBounds.center.z) > bounds.extents.z + cullingVolumeBounds.extents.z) {
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// This is false only when the texture is null, which loadMyTexture sets on a failed load. A
	/// tile still showing its placeholder counts as having a resource.
	/// </summary>
	public bool hasResource(){
		if(gameObject.GetComponent<Renderer>().material.mainTexture == null) return false;
		return true;
	}

	/// <summary>
	/// A failed load clears the texture and deactivates the tile, so later showTexture calls skip
	/// it and the next changeScale destroys it.
	/// </summary>
	private void loadMyTexture(){
        var tex = Resources.Load(resourcePath) as Texture;
        if (tex == null) {
            print("cannot find " + resourcePath + " it is probably off the edge of the image::" + gameObject.name);
            gameObject.GetComponent<Renderer>().material.mainTexture = null;
            gameObject.SetActive(false);
            return;
        }

        tex.wrapMode = TextureWrapMode.Clamp;
		gameObject.GetComponent<Renderer>().material.mainTexture = tex;
		gameObject.GetComponent<Renderer>().enabled = true;
	}
}
