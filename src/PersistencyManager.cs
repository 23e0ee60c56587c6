/*
 * A component that only holds a reference to the window layout saver.
 */
using UnityEngine;

public class PersistencyManager : MonoBehaviour
{
    public QueueHttpController queueHttpController;
}
