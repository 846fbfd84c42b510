/*
 * Paints a mesh in one color picked at random from a list. Awake precomputes a full per-vertex
 * color array for each choice, so UpdateColor only swaps in a ready array.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshColorizer : MonoBehaviour {
    MeshFilter meshFilter;
    public List<Color> possibleColors;
    Color[] vertexColors;
    Color usingColor;
    Dictionary<Color, Color[]> colorsToArrays = new Dictionary<Color, Color[]>();

    void Awake(){
        meshFilter = GetComponent<MeshFilter>();
        foreach(Color c in possibleColors){
            vertexColors = initColorArray(c, meshFilter.mesh.vertexCount);
            // Each color must appear only once in the list; a duplicate makes Dictionary.Add
            // throw.
            colorsToArrays.Add(c, vertexColors);
        }
    }
	
	Color[] initColorArray(Color c, int count){
		Color[] colorArray = new Color[count];
		for(int i = 0; i < count; i++){
			colorArray[i] = c;
		}
		return colorArray;
	}
	
	public void UpdateColor(){
        // The integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
        // picked.
        usingColor = possibleColors[UnityEngine.Random.Range(0, possibleColors.Count)];
		if(meshFilter && meshFilter.mesh && colorsToArrays[usingColor] != null)
            meshFilter.mesh.colors = colorsToArrays[usingColor];
	}
}
