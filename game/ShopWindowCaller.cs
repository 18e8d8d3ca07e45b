/*
 * Component with fields for a window and its shop contents, and a parameterless ShowWindow method.
 */
using UnityEngine;

public class ShopWindowCaller : MonoBehaviour
{
    WindowBase window;
    ShopWindowContents shopWindowContents;

    public void ShowWindow()
    {
    }
}
