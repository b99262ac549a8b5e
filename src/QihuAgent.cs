/*
 * An empty MonoBehaviour that declares no fields or methods.
 */
using UnityEngine;
using LitJson;

public class QihuAgent : MonoBehaviour
{
}
