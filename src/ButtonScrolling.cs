using UnityEngine;

/// <summary>
/// Pages a row of store buttons: content is moved by elementWidth per element. The panel sets
/// numberOfItems and numberOfElements after building its buttons and startOnElement for the element
/// to show; ScrollNext and ScrollPrevious are the arrow buttons' messages.
/// </summary>
public class ButtonScrolling : MonoBehaviour
{
	public Transform content;
	public float elementWidth = 200f;
	public int numberOfItems;
	public int numberOfElements;
	public int startOnElement;

	private Vector3 contentStart;
	private int currentElement = -1;
	private int shownStart = -1;

	private void Start()
	{
		if (!content)
		{
			content = transform;
		}
		contentStart = content.localPosition;
	}

	// A new startOnElement (set when the panel fills its list) moves the content there.
	private void Update()
	{
		if (startOnElement != shownStart)
		{
			shownStart = startOnElement;
			ScrollTo(startOnElement);
		}
	}

	public void ScrollNext()
	{
		ScrollTo(currentElement + 1);
	}

	public void ScrollPrevious()
	{
		ScrollTo(currentElement - 1);
	}

	private void ScrollTo(int element)
	{
		int last = Mathf.Min(numberOfElements, numberOfItems) - 1;
		currentElement = Mathf.Clamp(element, 0, Mathf.Max(last, 0));
		content.localPosition = contentStart - new Vector3(currentElement * elementWidth, 0f, 0f);
	}
}
