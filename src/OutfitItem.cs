/*
 * Lists bone names for an outfit piece.
 */
using UnityEngine;

public class OutfitItem : MonoBehaviour 
{
	public string[] bones;
}
