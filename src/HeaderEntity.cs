using TMPro;
using UnityEngine;

/// <summary>
/// A window's header; its title text is the window's title.
/// </summary>
public class HeaderEntity : MonoBehaviour
{
    public TMP_Text title;
}
