/*
 * Delegate that takes no arguments and returns an IJsonWrapper.
 */
using UnityEngine;

namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory();
}
