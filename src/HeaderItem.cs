/*
 * Component holding a reference to the label used as a header.
 */
using UnityEngine;

public class HeaderItem : MonoBehaviour
{
    public UILabel headerText;
}
