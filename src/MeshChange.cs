/*
 * Morphs two skinned meshes into each other's shape: Start caches both original vertex arrays, and
 * each Update rebuilds both meshes by slerping between those cached arrays with a factor that
 * grows by elapsed seconds, org toward target and target toward org, while the same factor is
 * passed to both materials as "_Blend".
 */
using UnityEngine;

public class MeshChange : MonoBehaviour {
	
	public GameObject org;
	public GameObject target;
	
	private Vector3[] orgVectors;
	private Vector3[] targetVectors;
	
	private float slerpTime;
	
	// Use this for initialization
	void Start () 
	{
		Mesh orgMesh = org.GetComponent<SkinnedMeshRenderer>().sharedMesh;
		orgVectors = orgMesh.vertices;
		
		Mesh targetMesh = target.GetComponent<SkinnedMeshRenderer>().sharedMesh;
		targetVectors = targetMesh.vertices;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Mesh orgMesh = org.GetComponent<SkinnedMeshRenderer>().sharedMesh;
		Mesh targetMesh = target.GetComponent<SkinnedMeshRenderer>().sharedMesh;
		
		Vector3[] newOrg = new Vector3[orgMesh.vertexCount];
		Vector3[] newTarget = (Vector3[])targetVectors.Clone();
		
		if(orgMesh)
		{
			// The loop runs to org's vertex count but also indexes targetVectors, so the target
			// mesh needs at least as many vertices.
			for (int i = 0; i < orgMesh.vertexCount; i++)
			{
				newOrg[i] = Vector3.Slerp(orgVectors[i], targetVectors[i], slerpTime);
				newTarget[i] = Vector3.Slerp(targetVectors[i], orgVectors[i], slerpTime);
			}
			
			orgMesh.vertices = newOrg;
			targetMesh.vertices = newTarget;
		}
		
		org.renderer.material.SetFloat("_Blend", slerpTime);
		target.renderer.material.SetFloat("_Blend", slerpTime);
		
		slerpTime += Time.deltaTime;
		if ( slerpTime > 1.0f )
		{
		}
	}
}
