/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class ScreenHUDTopBar : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
