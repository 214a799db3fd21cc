/*
 * Plays a repeating spider animation on the shelf after a random 10 to 80 second wait. An
 * animation event at the end of the crawl resets the animator and starts the next wait.
 */
using UnityEngine;

public class BookcaseSpiders : MonoBehaviour {

    bool isCrawling;

    float CrawlStartMin = 10f;
    float CrawlStartMax = 80f;

    Animator ac_bookshelf;
    // Use this for initialization
    void Start() {
        ac_bookshelf = GetComponent<Animator>();

        RandomDelay();
    }

    // Update is called once per frame
    void Update() {

    }

    void RandomDelay() {
        float randDelay = Random.Range(CrawlStartMin, CrawlStartMax);
        Invoke("CrawlAnim", randDelay);
    }

    void CrawlAnim() {
        if (!isCrawling) {
            // The integer overload of Random.Range excludes its upper bound, so this picks 1 or 2.
            ac_bookshelf.SetInteger("Spider", Random.Range(1, 3));
            isCrawling = true;
        }
    }

    // called as animation event
    public void CrawlDone() {
        ac_bookshelf.SetInteger("Spider", -1);
        isCrawling = false;
        RandomDelay();
    }
}
