// PLACEHOLDER by the lead so the build links until the PvP helper writes the real CPVPPlayer here (overwrite this file).
using UnityEngine;
public class CPVPPlayer : CCharacter { public CHeroVO Hero; public void Reset(){} public void StartPlayGame(){} public void UseActiveItem(){} public float ReviseRange; public Transform TransformChar; }
