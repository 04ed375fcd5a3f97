/*
 * OverrideDatabaseFlag activates the overrideDatabaseUI object, for example from a button.
 */
using UnityEngine;

public class UIDebug : MonoBehaviour
{
    public GameObject overrideDatabaseUI;
    public void OverrideDatabaseFlag()
    {
        overrideDatabaseUI.SetActive( true );
    }
}
