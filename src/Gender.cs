/*
 * UNKNOW is 0, the enum default, so an unset Gender reads as UNKNOW.
 */
using UnityEngine;

public enum Gender
{
    UNKNOW = 0,
    MALE = 1,
    FEMALE = 2,
}
