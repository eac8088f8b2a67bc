/*
 * Input handler contract holding input and hint lists, with remove and refresh calls.
 */
using UnityEngine;
using System.Collections.Generic;

public interface InputHandlerBaseInterface 
{
	List<TioInputRegister> Inputs { get; set; }
	List<HintObject> Hints { get; set; }

	void RemoveRegisteredInputs();
	void UpdateHints();
}
