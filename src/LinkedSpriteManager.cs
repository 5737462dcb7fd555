/*
 * Each frame after all updates, rebuilds the shared sprite mesh from its sprites. Block sprites
 * transform themselves, and billboards get their four corners rebuilt around their client
 * transform's position. Playing animations are stepped, and then only the mesh arrays flagged as
 * changed are pushed to the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class LinkedSpriteManager : SpriteManager {

	Transform t;
	Vector3 pos;
	Sprite s;
	
	void Start() {
	}


	void TransformSprites() {
		
		for(int i=0;i<activeBlocks.Count;i++) {
			((Sprite)activeBlocks[i]).Transform();
		}
		
		if(activeBillboards.Count>0) {
			// The corner offsets are rotated by the main camera's transform, so the billboard
			// quads stay turned toward the camera.
			t = Camera.main.transform;
			for(int i=0;i<activeBillboards.Count;i++) {
				s = (Sprite)activeBillboards[i];
				pos = s.clientTransform.position;
				vertices[s.mv1] = pos + t.TransformDirection(s.v1);
				vertices[s.mv2] = pos + t.TransformDirection(s.v2);
				vertices[s.mv3] = pos + t.TransformDirection(s.v3);
				vertices[s.mv4] = pos + t.TransformDirection(s.v4);
			}
		}
	}

	void LateUpdate() {
		TransformSprites();
		// Vertices are always uploaded, because both block and billboard sprites move every frame.
		mesh.vertices = vertices;
		
		if(playingAnimations.Count>0) {
			animTimeElapsed = Time.deltaTime; 
			for(i=0; i<playingAnimations.Count; i++) {
				tempSprite = (Sprite)playingAnimations[i];
				if(!tempSprite.StepAnim(animTimeElapsed)) {
					playingAnimations.Remove(tempSprite);
					// Stepping back one index stops the loop from skipping the sprite that shifts
					// into the removed slot.
					i--;
				}
			}
			// Any playing animation may have changed UVs, so they are re-sent this frame.
			uvsChanged = true;
		}
	
		// stuff to optimize mesh updating
		if(vertCountChanged) {
			mesh.uv = UVs;
			mesh.colors = colors;
			mesh.triangles = triIndices;
			vertCountChanged = false;
			uvsChanged = false;
			colorsChanged = false;
		} else {
			if(uvsChanged) {
				mesh.uv = UVs;
				uvsChanged = false;
			}
			
			if(colorsChanged) {
				colorsChanged = false;
				mesh.colors = colors;
			}
			
			if(updateBounds || autoUpdateBounds) {
				mesh.RecalculateBounds();
				updateBounds = false;
			}
		}
	}
}
