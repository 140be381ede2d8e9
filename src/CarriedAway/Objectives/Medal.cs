/*
 * Shows one objective's medal, using its sprite and the objective title as tooltip; startAnimation
 * fires the animator's fadeIn trigger.
 */
using CarriedAway.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace CarriedAway.Objectives
{
	public class Medal : MonoBehaviour
	{
		public Objective objective;
		public Image icon;
		public MouseOverTooltip tooltip;
		public Animator anim;

		public void Init(Objective o)
		{
			objective = o;
			icon.sprite = o.settings.medal;
			tooltip.overrideText = o.settings.title;
			if(o.status != ObjectiveStatus.Complete)
			{
				// Any status other than Complete draws the icon grey at half alpha; a complete
				// medal keeps the Image's current colour.
				Color c = Color.gray;
				c.a = 0.5f;
				icon.color = c;
			}
		}

		public void startAnimation()
		{
			anim.SetTrigger("fadeIn");
		}


	}
}
