/*
 * Game state with no behaviour: construction, Enter and Exit do nothing.
 */
using UnityEngine;
using Facebook;

namespace LORVINEX
{
	public class GSSocialTest : GameState
	{
		public GSSocialTest() : base()
		{
		}

		public override void Enter()
		{
		}

		public override void Exit()
		{
		}
	}

} // namespace LORVINEX
