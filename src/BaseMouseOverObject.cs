/*
 * Tracks whether the pointer is over this object: entering sets the flag only when CanMouseOver
 * allows it, while exiting always clears it.
 */
using UnityEngine;

public class BaseMouseOverObject : MonoBehaviour
{
    public bool IsMouseOver { get; set; }
    public bool CanMouseOver { get; set; }

    public BaseMouseOverObject()
    {
        CanMouseOver = true;
        IsMouseOver = false;
    }
    public virtual void OnMouseEnter()
    {
        if (CanMouseOver)
            IsMouseOver = true;
     }
    public virtual void OnMouseOver()
 {
 }
 public virtual void OnMouseClick()
 {
 }
 public virtual void OnMouseExit()
 {
  IsMouseOver = false;
 }
}
