/*
 * Scrolling notice text taken from config: it moves left at v units per second and wraps back to x
 * 650 once it has fully passed the left edge.
 */
using UnityEngine;

public class NoticeMsg : MonoBehaviour {

    public float v = 0;
    UILabel label;
    int minX;
    int maxX = 650;
	// Use this for initialization
	void Start () {
        label = GetComponent<UILabel>();
        label.text = BraneVioConfig.GetString("msg", string.Empty);
        // For example, a label width of 300 gives a minX of -950.
        minX = -(maxX + label.width);
	}
	
	// Update is called once per frame
	void Update () {
        transform.Translate(Vector3.left * v * Time.deltaTime);
        if (transform.localPosition.x < minX)
            transform.localPosition = new Vector3(maxX, 0, 0);
	}
}
