/*
 * Builds a scrollable list of achievement rows and drives drag scrolling with momentum and
 * rubber-band edges. Start spawns one banner prefab per visible achievement, stacks the rows under
 * Items and totals the points; Update turns mouse drags into movement of moveBase; Move applies
 * that movement with resistance past either end.
 */
using UnityEngine;
using TMPro;

public class AchievementMenu : MonoBehaviour 
{
	public Transform Items;
	public TextMeshPro PointsLabel;
	public GameObject prefab;
	/// <summary>
	/// Summed height of all rows, used to find the lower scroll limit.
	/// </summary>
	float totalHeight;

	public Camera cam;
	public Vector3 oldMousePosition;
	bool moving;
	float velocity;
	public Transform moveBase;
	public Transform scrollTop, scrollBottom;

	public void SetCamera(Camera cam)
	{
		this.cam = cam;
	}

	// Use this for initialization
	void Start () {
		// Hidden achievements that are not yet completed are left out of both the list and the
		// points total.
		var totalPoints = 0;
		var currentPoints = 0;
		foreach(var it in AchievementManager.Ptr().GetAchievements())
		{
			var ach = it.Value;

			if(ach.hidden && !ach.IsCompleted())
				continue;

			var banner = (GameObject)Instantiate(prefab);
			var comp = banner.GetComponent<AchievementBanner>();

			// Row spacing is 110% of the background's rendered height; rows are assumed to be the
			// same height.
			float height = comp.background.GetComponent<Renderer>().bounds.size.y * 1.1f;
			totalHeight += height;

			// childCount is read before parenting, so it is this row's index: with height 2 the
			// third row sits 4 units below Items.
			banner.transform.position = Items.position - (new Vector3(0, height)*Items.childCount);
			banner.transform.parent = Items;
			
			if(comp.header == null)
			{
				Debug.LogError("header is null");
			}

			comp.SetHeader(Localization.GetLocalizedString(ach.id + "_HEADER"));
			comp.SetPointsText(ach.points+Localization.GetLocalizedString("POINTS"));
			if(!ach.IsCompleted())
			{
				comp.SetUncompleted();
				comp.SetText(Localization.GetLocalizedString(ach.id + "_DESCRIPTION"));
			}
			else
			{
				currentPoints += ach.points;
				comp.SetText(Localization.GetLocalizedString(ach.id + "_COMPLETED"));
			}

			totalPoints += ach.points;
			// Removing the banner script leaves the visuals but stops its Update from running
			// action sequences on menu rows.
			Destroy(comp);
		}
		// Shows earned points over the total of listed ones, e.g. "10/30" when a completed
		// 10-point and an open 20-point item are shown.
		PointsLabel.text = currentPoints+"/"+totalPoints+"";
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0))
		{
			// Resetting on press keeps the first drag frame from jumping by the distance moved
			// since the last release.
			oldMousePosition = Input.mousePosition;
		}
		if (Input.GetMouseButton(0))
		{
			// World-space drag distance since the previous frame; its y drives both the direct
			// move and the built-up velocity.
			Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition) - cam.ScreenToWorldPoint(oldMousePosition);
			velocity += pos.y*14;
			velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8f);
			Move(pos.y);
		}
		else
		{
			// y below 0 means the list is past its top; it eases back to 0 and the velocity is
			// damped.
			if(moveBase.localPosition.y < 0)
			{
				moveBase.localPosition = new Vector3(0, MyMath.Lerp(moveBase.localPosition.y, 0, DeltaTime.time*8), -2.2f);
				velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8f);
			}
			else if(moveBase.localPosition.y-totalHeight > scrollBottom.localPosition.y-scrollTop.localPosition.y)
			{
				moveBase.localPosition = new Vector3(0,  MyMath.Lerp(moveBase.localPosition.y, scrollBottom.localPosition.y-scrollTop.localPosition.y + totalHeight, DeltaTime.time*8), -2.2f);
				velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8f);
			}
			else
			{
				// Inside both limits the list coasts on the remaining velocity.
				Move(velocity*DeltaTime.time);
			}
			velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 6f);
		}
		// Stored every frame so the next frame's drag delta is measured from here.
		oldMousePosition = Input.mousePosition;
	}

	public void Move(float amount)
	{
		var mb = moveBase.localPosition.y;
		// Moving further past either end only applies 40% of the amount, e.g. 1 becomes 0.4,
		// giving a rubber-band feel.
		if(mb < 0 && amount < 0)
		{
			moveBase.localPosition += new Vector3(0, amount*0.4f, 0);
			velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8f);
		}
		else if(mb-totalHeight > scrollBottom.localPosition.y-scrollTop.localPosition.y && amount > 0) 
		{
			moveBase.localPosition += new Vector3(0, amount*0.4f, 0);
			velocity = MyMath.Lerp(velocity, 0, DeltaTime.time * 8f);
		}
		else
			moveBase.localPosition += new Vector3(0, amount, 0);
	}
}
