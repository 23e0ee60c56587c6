/*
 * An empty component with no fields, methods or behaviour.
 */
using UnityEngine;

public class WebviewController : MonoBehaviour
{
}
