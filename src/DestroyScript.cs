/*
 * Destroys collectibles, health pickups and obstacles that enter this object's trigger collider,
 * checking five tags in turn.
 */
using UnityEngine;

public class DestroyScript : MonoBehaviour{
    public GameObject Sphere;

    void  Start () {
         
        }
       void  Update () {
         
    }

    /// <summary>
    /// Each tag is tested on its own, so an object with none of Health, RedCol, BlueCol, YellowCol
    /// or Obstacle survives the contact.
    /// </summary>
    void OnTriggerEnter(Collider other){
        if(other.gameObject.CompareTag("Health"))
        {
            Destroy(other.gameObject);
        }
        if(other.gameObject.CompareTag("RedCol"))
        {
            Destroy(other.gameObject);
        }
        if(other.gameObject.CompareTag("BlueCol"))
        {
            Destroy(other.gameObject);
        }
        if(other.gameObject.CompareTag("YellowCol"))
        {
            Destroy(other.gameObject);
        }
        if(other.gameObject.CompareTag("Obstacle"))
        {
            Destroy(other.gameObject);
        }
    }
}
