using System;
using UnityEngine;

/// <summary>
/// Raises OnCharacter for every character typed this frame (Input.inputString), in order. Control
/// characters such as Backspace and Return are left to the key checks. Subscribing creates the
/// keyboard object, which lives across scenes, when there is none; a handler is held once.
/// </summary>
public class KeyboardBehaviour : MonoBehaviour
{
    private static KeyboardBehaviour instance;
    private static Action<char> onCharacter;

    public static event Action<char> OnCharacter
    {
        add
        {
            if (instance == null)
            {
                var go = new GameObject("KeyboardBehaviour");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<KeyboardBehaviour>();
            }

            onCharacter -= value;
            onCharacter += value;
        }
        remove { onCharacter -= value; }
    }

    private void Update()
    {
        foreach (char c in Input.inputString)
        {
            if (!char.IsControl(c)) onCharacter?.Invoke(c);
        }
    }
}
