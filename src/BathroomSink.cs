/*
 * Shows a light sprite only while the Player is touching the sink: it is hidden on enable, shown
 * with the light sound on contact, and hidden again when contact ends.
 */
using UnityEngine;

public class BathroomSink : MonoBehaviour
{
    [SerializeField] private GameObject lightSprite;

    void OnEnable()
    {
        lightSprite.SetActive(false);
    }
    
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            lightSprite.SetActive(true);
            SFX.LightOn();
        }
    }
    
    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            lightSprite.SetActive(false);
        }
    }
}
