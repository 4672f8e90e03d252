/*
 * Spawns SwarmSize copies of a prefab as children at random points within Radius, each with a
 * random belly sprite and its animation started at a random point so they move out of step.
 */
using UnityEngine;

public class VampySwarm : MonoBehaviour {
	public GameObject VampyPrefab;
	public float Radius;
	public int RandomSeed;
	public int SwarmSize;
	public Sprite[] Bellies;
	
	private void Start(){
		// A fixed seed gives the same layout on every run.
		Random.InitState(RandomSeed);
		instantiateVampies();
	}

	private void OnAnimationFinished() => gameObject.SetActive(false);

	private void instantiateVampies(){
		for(int i=0;i<SwarmSize;i++){
			GameObject vampyGO = Instantiate(VampyPrefab);
			vampyGO.transform.SetParent(transform, false);
			vampyGO.transform.localPosition = Random.insideUnitSphere * Radius;
			vampyGO.transform.Find("Belly").GetComponent<SpriteRenderer>().sprite = Bellies[Random.Range(0,Bellies.Length)];
			
			Animator vampyAnimator = vampyGO.GetComponent<Animator>();
			vampyAnimator.Play("Credits Vampies", -1, Random.value);
		}
	}
}
