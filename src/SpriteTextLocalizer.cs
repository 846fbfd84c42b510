/*
 * A Localizer whose ApplyString is empty, so strings it receives are discarded.
 */
using LocalizationBrinerex;
using UnityEngine;

[ExecuteInEditMode]
public class SpriteTextLocalizer : Localizer {
    protected override void ApplyString(string str) {
    }
}
