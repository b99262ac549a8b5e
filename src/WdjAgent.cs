/*
 * Declares no members, so this component adds no behaviour when attached.
 */
using UnityEngine;
using LitJson;


public class WdjAgent : MonoBehaviour
{
    
}
