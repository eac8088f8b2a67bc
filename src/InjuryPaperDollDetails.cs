/*
 * Shows a character's injuries as a text list and as highlighted regions on a paper-doll picture.
 * Awake hides all ten region objects and clears the text. SetInjuries then turns on the region
 * matching each injury and builds the text in one pass. SetInjuries only switches regions on, so a
 * second call on the same instance keeps the highlights of the first. OnCloseClicked destroys the
 * whole panel.
 */
using UnityEngine;
using TMPro;

public class InjuryPaperDollDetails : MonoBehaviour
{
    public TextMeshProUGUI HoverText;
    public GameObject Head;
    public GameObject Torso;
    public GameObject LeftArm;
    public GameObject RightArm;
    public GameObject LeftHand;
    public GameObject RightHand;
    public GameObject LeftLeg;
    public GameObject RightLeg;
    public GameObject LeftFoot;
    public GameObject RightFoot;

    /// <summary>
    /// Every region starts hidden so only regions named by an injury end up visible.
    /// </summary>
    public void Awake()
    {
        Head.SetActive(false);
        Torso.SetActive(false);
        LeftArm.SetActive(false);
        RightArm.SetActive(false);
        LeftHand.SetActive(false);
        RightHand.SetActive(false);
        LeftLeg.SetActive(false);
        RightLeg.SetActive(false);
        LeftFoot.SetActive(false);
        RightFoot.SetActive(false);
        HoverText.SetText(string.Empty);
    }

    public void OnCloseClicked()
    {
        GameObject.Destroy(gameObject);
    }

    public void SetInjuries(BaseClass character)
    {
        // Grows by "Label : Description" plus a blank line per injury; with no injuries the hover
        // text stays empty.
        var dialog = string.Empty;

        foreach (BodyPartInjuryTier injury in character.GetInjuries(true))
        {
            dialog += injury.InjuryLabel + " : " + injury.Description;

            dialog += ("\n\n");

            // Several locations share one region: forearm counts as hand, elbow and shoulder as
            // arm, knee, thigh and hamstring as leg. A repeated region is just set active again,
            // and a location with no case still appears in the text but lights nothing.
            switch (injury.TypeEnum)
            {
                case BodyPartLocationEnum.LeftHand:
                case BodyPartLocationEnum.LeftForearm:
                    LeftHand.SetActive(true);
                    break;

                case BodyPartLocationEnum.LeftElbow:
                case BodyPartLocationEnum.LeftShoulder:
                    LeftArm.SetActive(true);
                    break;

                case BodyPartLocationEnum.LeftAnkle:
                    LeftFoot.SetActive(true);
                    break;

                case BodyPartLocationEnum.LeftKnee:
                case BodyPartLocationEnum.LeftThigh:
                case BodyPartLocationEnum.LeftHamstring:
                    LeftLeg.SetActive(true);
                    break;

                case BodyPartLocationEnum.RightAnkle:
                    RightFoot.SetActive(true);
                    break;

                case BodyPartLocationEnum.RightHand:
                case BodyPartLocationEnum.RightForearm:
                    RightHand.SetActive(true);
                    break;

                case BodyPartLocationEnum.RightElbow:
                case BodyPartLocationEnum.RightShoulder:
                    RightArm.SetActive(true);
                    break;

                case BodyPartLocationEnum.RightKnee:
                case BodyPartLocationEnum.RightThigh:
                case BodyPartLocationEnum.RightHamstring:
                    RightLeg.SetActive(true);
                    break;

                // Face parts, neck and concussion all light the head.
                case BodyPartLocationEnum.Skull:
                case BodyPartLocationEnum.LeftEye:
                case BodyPartLocationEnum.RightEye:
                case BodyPartLocationEnum.LeftEar:
                case BodyPartLocationEnum.RightEar:
                case BodyPartLocationEnum.Nose:
                case BodyPartLocationEnum.Jaw:
                case BodyPartLocationEnum.Neck:
                case BodyPartLocationEnum.Concussion:
                    Head.SetActive(true);
                    break;

                // Ribs, spine, collar bone, heart, groin and sternum all light the torso.
                case BodyPartLocationEnum.RibCageLeft:
                case BodyPartLocationEnum.RibCageRight:
                case BodyPartLocationEnum.Spine:
                case BodyPartLocationEnum.CollarBone:
                case BodyPartLocationEnum.Heart:
                case BodyPartLocationEnum.Groin:
                case BodyPartLocationEnum.Sternum:
                    Torso.SetActive(true);
                    break;
            }
        }

        // Text is set once, after all injuries are gathered.
        HoverText.SetText(dialog);
    }
}
