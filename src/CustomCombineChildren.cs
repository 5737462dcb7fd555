/*
 * Merges the meshes of this object and its children into one combined mesh per shared material and
 * can undo that. Combine groups the enabled, mesh-bearing filters by material, maps each into this
 * object's local space, hides their renderers and keeps them in a list. With one material the
 * result goes on this object; with more, each material gets a child tagged DontCombine, which
 * later Combine calls skip. The combined flag makes Combine and UnCombine work only in turn, and a
 * wrong call only logs an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CustomCombineChildren : MonoBehaviour
{
    bool combined = false;
    public bool generateTriangleStrips = true;

    List<GameObject> combinedMeshObjects = new List<GameObject>(); 
    List<Renderer> hiddenRenderers = new List<Renderer>();

    public void UnCombine()
    {
        if (!combined)
        {
            Debug.LogError("Error: called UnCombine when not yet combined!");
            return;
        }

        // Child objects exist only after a multi-material combine; otherwise the combined mesh was
        // placed on this object, so its own filter and renderer are removed.
        if (combinedMeshObjects.Count > 0)
        {
            foreach (GameObject go in combinedMeshObjects)
            {
                Destroy(go);
            }
            combinedMeshObjects.Clear();
        }
        else
        {
            Destroy(GetComponent<MeshFilter>()); 
            Destroy(renderer); 
        }

        // Enable the mesh renderers that Combine hid
        Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
        // Only renderers found under this object now and recorded by Combine are re-enabled; the
        // list is cleared even if some were not found.
        for (int i = 0; i < filters.Length; i++)
        {
            Renderer curRenderer = filters[i].renderer;
            if (curRenderer != null && hiddenRenderers.Contains(curRenderer))
                curRenderer.enabled = true;
        }
        hiddenRenderers.Clear();

        combined = false;
    }

    public void Combine()
    {
        if (combined)
        {
            Debug.LogError("Error: called Combine when already combined!");
            return;
        }

        Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
        Matrix4x4 myTransform = transform.worldToLocalMatrix;
        Hashtable materialToMesh = new Hashtable();

        for (int i = 0; i < filters.Length; i++)
        {
            MeshFilter filter = (MeshFilter)filters[i];
            if (filter.CompareTag("DontCombine")) { continue; } // skip!
            Renderer curRenderer = filters[i].renderer;
            CustomMeshCombineUtility.MeshInstance instance = new CustomMeshCombineUtility.MeshInstance();
            instance.mesh = filter.sharedMesh;
            if (curRenderer != null && curRenderer.enabled && instance.mesh != null)
            {
                // Takes the child's mesh to world space and then into this object's local space,
                // because the result renders under this transform or under a child kept at
                // identity.
                instance.transform = myTransform * filter.transform.localToWorldMatrix;

                Material[] materials = curRenderer.sharedMaterials;
                for (int j = 0; j < materials.Length; j++)
                {
                    // Materials beyond the submesh count reuse the last submesh: three materials
                    // on a two-submesh mesh give indices 0, 1 and 1.
                    instance.subMeshIndex = System.Math.Min(j, instance.mesh.subMeshCount - 1);

                    ArrayList objects = (ArrayList)materialToMesh[materials[j]];
                    if (objects != null)
                    {
                        objects.Add(instance);
                    }
                    else
                    {
                        objects = new ArrayList();
                        objects.Add(instance);
                        materialToMesh.Add(materials[j], objects);
                    }
                }

                // Hidden only after being queued, so the original meshes don't draw on top of the
                // combined one; the list lets UnCombine restore them.
                curRenderer.enabled = false;
                hiddenRenderers.Add(curRenderer);
            }
        }

        foreach (DictionaryEntry de in materialToMesh)
        {
            ArrayList elements = (ArrayList)de.Value;
            CustomMeshCombineUtility.MeshInstance[] instances = (CustomMeshCombineUtility.MeshInstance[])elements.ToArray(typeof(CustomMeshCombineUtility.MeshInstance));

            if (materialToMesh.Count == 1)
            {
                if (GetComponent(typeof(MeshFilter)) == null)
                    gameObject.AddComponent(typeof(MeshFilter));

                if (!GetComponent("MeshRenderer"))
                    gameObject.AddComponent("MeshRenderer");

                MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
                filter.mesh = CustomMeshCombineUtility.Combine(instances, generateTriangleStrips);
                renderer.material = (Material)de.Key;
                renderer.enabled = true;
            }
            else
            {
                GameObject go = new GameObject("Combined mesh");
                go.tag = "DontCombine";
                go.transform.parent = transform;
                // Identity local transform keeps the child in this object's space, which is the
                // space the instance matrices were built for.
                go.transform.localScale = Vector3.one;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localPosition = Vector3.zero;
                go.AddComponent(typeof(MeshFilter));
                go.AddComponent("MeshRenderer");
                go.renderer.material = (Material)de.Key;
                MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
                filter.mesh = CustomMeshCombineUtility.Combine(instances, generateTriangleStrips);
                combinedMeshObjects.Add(go);
            }
        }

        combined = true;
    }
}
