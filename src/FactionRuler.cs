/*
 * StoryPerson subtype that adds only empty Start and Update methods.
 */
using UnityEngine;

public class FactionRuler : StoryPerson {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
