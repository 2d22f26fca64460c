using UnityEngine;

/// <summary>
/// This class controls the behaviour of the 'SlaveAct'.
/// </summary>
public class SlaveAct : MonoBehaviour
{
#region INSPECTOR_DECLARATIONS
#endregion

#region SUBCLASS_AND_ENUMERATIONS
#endregion

#region OWN_VARIABLES_AND_COMPONENTS
#endregion

#region REFERENCES
#endregion
}
