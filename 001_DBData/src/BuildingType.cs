/*
 * Five building categories: scenery, vehicle, mascot, statue and house.
 */
using UnityEngine;

public enum BuildingType {
	Scenery,
	Vehicle,
	Mascot,
	Statue,
	House
}
