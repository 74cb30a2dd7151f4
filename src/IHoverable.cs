/*
 * Declares enter and exit callbacks that hover-aware components implement.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface IHoverable {
	void OnHoverEnter();
	void OnHoverExit();
}
