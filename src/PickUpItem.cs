using UnityEngine;

/// <summary>
/// Lets the player take this world item with E when standing within 3 units.
/// </summary>
public class PickUpItem : MonoBehaviour {

    public Item item;
    Inventory _inventory;
    GameObject _player;

	// Use this for initialization
	void Start () {
        
        // Without a Player-tagged object _inventory stays null and Update does nothing.
        _player = GameObject.FindGameObjectWithTag("Player");
        if (_player != null)
            _inventory = _player.GetComponent<PlayerInventory>().inventory.GetComponent<Inventory>();
	}
	
	// Update is called once per frame
	void Update () {
	    
        if(_inventory != null && Input.GetKeyDown(KeyCode.E))
        {
            float distance = Vector3.Distance(gameObject.transform.position, _player.transform.position);
            if (distance <= 3)
            {
                //for checking if item is allready in inventory (checks in all invetory slots)
                bool itemExist = _inventory.checkIfItemAllreadyExist((ShortGuid)item.uniqueID, item.itenCount);

                //if it does exist just increments the item that allready exist somewhere in the inventory, so the new anount adds up to the stack that was allready in the inventory
                if (itemExist)
                {
                    Destroy(gameObject);
                }
                //if item doesnt exist in inventory
                else
                {
                    // A new item needs a free slot; with a full width × height grid the pickup
                    // stays in the world.
                    if (_inventory.ItemsInInventory.Count < _inventory.width * _inventory.height)
                    {
                        _inventory.addItemToInventory((ShortGuid)item.uniqueID, item.itenCount);
                        // The list and stack display are refreshed after adding, before the world
                        // object is destroyed.
                        _inventory.updateItemList();
                        _inventory.stackableSettings();
                        Destroy(gameObject);
                    }
                }

            }
        }
        
	}
}
