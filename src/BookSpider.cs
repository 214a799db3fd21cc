/*
 * Animator state behaviour that, on entering its state, calls CrawlDone on the animated object's
 * BookcaseSpiders component, if it has one.
 */
using UnityEngine;

public class BookSpider : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		BookcaseSpiders spider = animator.gameObject.GetComponent<BookcaseSpiders>();

		if (spider)
		{
			spider.CrawlDone();
		}
	}
}
