/*
 * Inherits all behaviour from StandsController and adds no members of its own.
 */
using UnityEngine;

internal class PowersStandsController : StandsController, IContentController
{
}
