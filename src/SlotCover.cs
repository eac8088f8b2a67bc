using UnityEngine;

public class SlotCover : MonoBehaviour {

    Inventory inv;
    RectTransform rT;

	// Use this for initialization
	void Start () {

        // Relies on Inventory sitting exactly four levels above this cover in the hierarchy.
        inv = transform.parent.parent.parent.parent.GetComponent<Inventory>();
        rT = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () {
        // Read every frame so the cover follows changes to slot size at run time.
        rT.sizeDelta = new Vector3(inv.slotSize, inv.slotSize, 0);
	}
}
