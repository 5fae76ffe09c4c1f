/*
 * Star map entity that adds nothing to the base behaviour.
 */
using UnityEngine;
using FrostLib;

public class DebrisStarMapEntity : StarMapEntity
{
}
