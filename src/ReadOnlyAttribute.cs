using UnityEngine;

/// <summary>
/// Marks a field the inspector shows but does not let edit: state the code sets at run time.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
