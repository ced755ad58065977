/*
 * Removes its GameObject at wake-up with probability destroyChance; 0 never removes it.
 */
using UnityEngine;

public class DestroyMyselfRandomly : MonoBehaviour
{
    [SerializeField] private float destroyChance;

    void Awake()
    {
        if (Random.Range(0, 1f) < destroyChance)
            Destroy(gameObject);
    }

}
