/*
 * Exposes DestroyMe, which destroys the whole GameObject this component is on.
 */
using UnityEngine;

public class DestroyMyself : MonoBehaviour
{
    public void DestroyMe(){
        Destroy(gameObject);
    }
}
