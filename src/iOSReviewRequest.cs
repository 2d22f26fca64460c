/*
 * Offers a static Request method needing no instance; its body does nothing.
 */
using UnityEngine;


public class iOSReviewRequest : MonoBehaviour
{

    public static void Request()
    {
    }
}
