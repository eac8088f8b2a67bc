/*
 * Paper-doll panel for one character. Hovering shows the scene's InjuriesOverlay at this panel's
 * height, leaving hides it, and clicking opens an injury details window. Each pointer event passes
 * on whichever character SetCharacter last stored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PaperDollUI : MonoBehaviour,
    IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler,
    IPointerDownHandler, IPointerUpHandler
{
    InjuriesOverlay mInjuriesOverlay;
    BaseClass mCharacter;

    public GameObject InjuryDetailsPrefab;

    private void Start()
    {
        // Finds the first InjuriesOverlay in the scene once; the enter and exit handlers rely on
        // it.
        mInjuriesOverlay = FindObjectOfType<InjuriesOverlay>();
    }
 
    // Set the current character to use.
    public void SetCharacter(BaseClass character)
    {
        mCharacter = character;

        UpdateCharacter();
    }

    public void UpdateCharacter()
    {
        if(mCharacter != null)
        {
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mInjuriesOverlay.ShowInjuries(mCharacter, transform.position.y);
    }

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {

    }

    // Open Detailed Details
    public void OnPointerClick(PointerEventData eventData)
    {
        // Create Details
        GameObject details = Instantiate(InjuryDetailsPrefab, Vector3.zero, Quaternion.identity);
        // The window is parented to the object named Canvas, and its local position is then zeroed
        // to place it at the canvas origin.
        details.transform.SetParent(GameObject.Find("Canvas").transform);
        details.transform.localPosition = Vector3.zero;

        // Update Details with current character
        details.GetComponent<InjuryPaperDollDetails>().SetInjuries(mCharacter);
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        mInjuriesOverlay.HideInjuries();
    }
}
