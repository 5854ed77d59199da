/*
 * Touch-input settings that set no bindings, so every binding keeps its default of zero.
 */
using UnityEngine;

public class MobileInputSettings : InputSettings
{

    public MobileInputSettings() : base()
    {

    }

}
