/*
 * Holds one kaiju attack's settings in an InfoKaijuAttack that starts out non-null.
 */
using UnityEngine;

namespace LORVINEX
{
	public class DataKaijuAttack : ALTBehaviour
	{
		public InfoKaijuAttack info = new InfoKaijuAttack();
	}
}
