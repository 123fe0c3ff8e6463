/*
 * A resource amount using the default range of 0 to int.MaxValue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco.GameData
{
    [Serializable]
	public class Sc : Resource<Sc>
	{
	}
}
