/*
 * Drives a race HUD: callers push distance, opponent distance, time, speed and health through the
 * Set methods, and each one caches the value and refreshes only the widgets it touches. Distances
 * become marker positions along a vertical course meter, scaled by the total distance; speed
 * becomes a 0–1 target that Update eases the needle animation toward on every frame. In solo mode
 * the meter acts as a health bar instead: it is resized and tinted, and a blinking avalanche
 * warning coroutine starts as health falls past thresholds. Coroutines are started and stopped by
 * name, so restarting one cancels its earlier run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiHudHandler : UIPanelHelper
{
	public float needleLag = 5f;

	public float speedoMinSpeed = 12f;

	public float speedoMaxSpeed = 15f;

	public float courseBorder;

	public float courseXOffset;

	public UISprite courseMeter;

	public UISprite playerPos;

	public UISprite opponentPos;

	public UILabel distanceLabel;

	public UILabel timeLabel;

	public Transform checkPointGroup;

	public AudioClip topSpeedSound;

	public ParticleSystem speedFireParticles;

	public UITweener[] speedEffectTweens;

	public Animation animNeedle;

	public UILabel speedlabel;

	public UILabel metriclabel;

	/// <summary>
	/// Static, so UpdateMetric on any instance changes the units used by every instance and by the
	/// static FormatSpeed.
	/// </summary>
	private static bool isMetric;

	public UIWidgetHelper avalancheWarning;

	public Transform distMeterAvalanche;

	public UISprite distMeterBG;

	/// <summary>
	/// Starts at 1, so the division in TransformPlayerPosition has a nonzero divisor before
	/// SetTotalDistance is first called.
	/// </summary>
	private float curTotalDistance = 1f;

	private float curDistance;

	private float curOpponentDistance;

	private float curTime;

	private float curSplit;

	private PauseHandler pauseHandler;

	private float needleSpeed;

	private float targetNeedleSpeed;

	private float lastUpdate;

	private float distMeterOffsetFromTop;

	private float origDistMeterHeight;

	private Vector3 currDistMeterSize;

	private int currWarning;

	/// <summary>
	/// Whole-second values of the solo time at which the solo time label pulses; see
	/// RefreshSoloTimeLabel.
	/// </summary>
	private int[] throbTimes = new int[8] { 0, 1, 2, 3, 4, 9, 19, 29 };

	/// <summary>
	/// -1 means no throb has fired yet, so the entry 0 can still match.
	/// </summary>
	private int currentThrob = -1;

	private bool throbbingTime;

	public UILabel timeLabelSolo;

	/// <summary>
	/// Caches the course meter's starting scale, height and y position; ToggleAvalanche restores
	/// the height from these, and LerpDistMeterSize places the avalanche marker from the y offset.
	/// </summary>
	private void Awake()
	{
		currDistMeterSize = courseMeter.transform.localScale;
		origDistMeterHeight = currDistMeterSize.y;
		distMeterOffsetFromTop = courseMeter.transform.localPosition.y;
		timeLabelSolo.GetComponent<UIWidgetHelper>().ControlVisible = false;
	}

	private void Start()
	{
		pauseHandler = PauseHandler.GetInstance;
		// -200 is the same hidden y that MoveCheckpointBanner snaps the banner back to.
		checkPointGroup.localPosition = new Vector3(checkPointGroup.localPosition.x, -200f, checkPointGroup.localPosition.z);
		if (animNeedle)
		{
			animNeedle.Play();
		}
	}

	private void Update()
	{
		RefreshSpeedOMeter();
	}

	public static string FormatDistance(float newDistance)
	{
		return $"{newDistance:0} m";
	}

	public static string FormatSpeed(float newValue)
	{
		// The factors convert metres per second: 10 gives "22.37MPH", or "36.00KPH" when metric.
		return (!isMetric) ? ((newValue * 2.237f).ToString("0.00") + "MPH") : ((newValue * 3.6f).ToString("0.00") + "KPH");
	}

	public static string FormatTime(float newTime)
	{
		// Example: 75.5 gives hundredths 50, seconds 15 and minutes 1, so "1:15.50"; under a
		// minute the minutes part is dropped, as in "15.50".
		long hundredths = (long)(newTime * 100f) % 100;
		long seconds = (long)newTime % 60;
		long minutes = (long)newTime / 60;
		return (minutes > 0) ? $"{minutes}:{seconds:00}.{hundredths:00}" : $"{seconds}.{hundredths:00}";
	}

	public static string FormatTimeThousandths(float newTime)
	{
		long thousandths = (long)(newTime * 1000f) % 1000;
		long seconds = (long)newTime % 60;
		long minutes = (long)newTime / 60;
		return (minutes > 0) ? $"{minutes}:{seconds:00}.{thousandths:000}" : $"{seconds}.{thousandths:000}";
	}

	/// <summary>
	/// Resets the meter for a new run: it hides and resizes the background, restores the original
	/// meter height and clears the warning. The player marker becomes a boarder icon when the
	/// avalanche marker is shown, and a small dot otherwise.
	/// </summary>
	public void ToggleAvalanche(bool toggle)
	{
		distMeterBG.color = Color.white;
		distMeterBG.transform.localScale = Vector3.zero;
		if (animNeedle)
		{
			animNeedle.transform.GetChild(0).GetComponent<Animation>().Play();
		}
		avalancheWarning.transform.localScale = new Vector3(51f, 126f, 1f);
		avalancheWarning.ControlVisible = false;
		avalancheWarning.GetComponent<UISprite>().spriteName = "Warning_Icons_1";
		distMeterAvalanche.GetComponent<UIWidgetHelper>().ControlVisible = toggle;
		currDistMeterSize.y = origDistMeterHeight;
		courseMeter.transform.localScale = currDistMeterSize;
		if (toggle)
		{
			playerPos.spriteName = "Boarder_Icon";
			playerPos.transform.localScale = new Vector3(50f, 50f, 1f);
		}
		else
		{
			playerPos.spriteName = "DistanceDot_bar";
			playerPos.transform.localScale = new Vector3(27f, 27f, 1f);
		}
	}

	public void SetDistance(float newDistance)
	{
		// Exact float comparison skips the refresh when the same value is pushed again.
		if (newDistance != curDistance)
		{
			curDistance = newDistance;
			RefreshDistOMeter();
			RefreshDistanceLabel();
		}
	}

	public void SetSoloDistance(float newDistance)
	{
		if (newDistance != curDistance)
		{
			curDistance = newDistance;
			if (distanceLabel)
			{
				distanceLabel.text = FormatDistance(curDistance);
			}
		}
	}

	/// <summary>
	/// Thresholds: above 50 clears the warning; above 30, 10 and 0 select levels 1, 2 and 3. A
	/// level's coroutine restarts only when the level changes, so repeated calls at one level do
	/// not restart the blinking. Health at or below 0 leaves the current warning untouched.
	/// </summary>
	public void SetSoloHealthMeter(float healthLeft)
	{
		RefreshDistOMeterSolo(healthLeft);
		if (healthLeft > 50f)
		{
			StopCoroutine("AvalancheWarning");
			avalancheWarning.ControlVisible = false;
			currWarning = 0;
		}
		else if (healthLeft > 30f)
		{
			if (currWarning != 1)
			{
				currWarning = 1;
				StopCoroutine("AvalancheWarning");
				StartCoroutine("AvalancheWarning");
			}
		}
		else if (healthLeft > 10f)
		{
			if (currWarning != 2)
			{
				currWarning = 2;
				StopCoroutine("AvalancheWarning");
				StartCoroutine("AvalancheWarning");
			}
		}
		else if (healthLeft > 0f && currWarning != 3)
		{
			currWarning = 3;
			StopCoroutine("AvalancheWarning");
			StartCoroutine("AvalancheWarning");
		}
	}

	public void SoloDeath()
	{
		if (animNeedle)
		{
			animNeedle.transform.GetChild(0).GetComponent<Animation>().Stop();
		}
		StopCoroutine("AvalancheWarning");
	}

	public void SetOpponentDistance(float newDistance)
	{
		// Zero or negative hides the opponent marker. Otherwise the marker only ever moves
		// forward: smaller positive values are ignored.
		if (newDistance <= 0f)
		{
			ShowWidget(opponentPos.gameObject, show: false);
		}
		else if (newDistance > curOpponentDistance)
		{
			ShowWidget(opponentPos.gameObject, show: true);
			curOpponentDistance = newDistance;
			RefreshDistOMeter();
			RefreshDistanceLabel();
		}
	}

	public void SetSplit(float newSplit)
	{
		curSplit = newSplit;
		RefreshSplitLabel();
	}

	public void SetSpeed(float newValue)
	{
		if (speedlabel)
		{
			speedlabel.text = ((!isMetric) ? (newValue * 2.237f).ToString("0.00") : (newValue * 3.6f).ToString("0.00"));
		}
		// Above the max, the value is clamped before the ratio. Example with the defaults 12 and
		// 15: 13.5 gives (13.5 - 12) / 3 = 0.5, 20 gives 1, and 5 clamps to 12, giving 0.
		if (newValue > speedoMaxSpeed)
		{
			newValue = speedoMaxSpeed;
			StartSpeedEffect();
		}
		else
		{
			StopSpeedEffect();
		}
		if (newValue < speedoMinSpeed)
		{
			newValue = speedoMinSpeed;
		}
		targetNeedleSpeed = (newValue - speedoMinSpeed) / (speedoMaxSpeed - speedoMinSpeed);
	}

	private void StartSpeedEffect()
	{
	}

	private void StopSpeedEffect()
	{
	}

	public void SetTime(float newTime)
	{
		if (newTime != curTime)
		{
			curTime = newTime;
			RefreshTimeLabel();
		}
	}

	public void SetSoloTime(float newTime)
	{
		if (newTime != curTime)
		{
			curTime = newTime;
			RefreshSoloTimeLabel();
		}
	}

	/// <summary>
	/// Blinks with a period of 5 - currWarning steps. At level 1, the period 4 hides the icon at i
	/// = 0, 4, 8, 12 and plays the sound at i = 1, 5, 9, 13. At level 3, the period 2 blinks every
	/// step. Fifteen steps of 0.3 s last 4.5 s before the icon is hidden.
	/// </summary>
	private IEnumerator AvalancheWarning()
	{
		avalancheWarning.GetComponent<UISprite>().spriteName = "Warning_Icons_" + currWarning;
		if (currWarning == 1)
		{
			avalancheWarning.transform.localScale = new Vector3(51f, 126f, 1f);
		}
		else
		{
			avalancheWarning.transform.localScale = new Vector3(180f, 183f, 1f);
		}
		for (int i = 0; i < 15; i++)
		{
			avalancheWarning.ControlVisible = i % (5 - currWarning) != 0;
			if (i % (5 - currWarning) == 1)
			{
				SoundManager.GetInstance.PlaySoundFromResources("Sounds/Game/SndGame_Avalanche_countdown", SoundManager.SoundType.GUISounds);
			}
			yield return new WaitForSeconds(0.3f);
		}
		avalancheWarning.ControlVisible = false;
	}

	public void StopAvalancheWarning()
	{
		StopCoroutine("AvalancheWarning");
		avalancheWarning.ControlVisible = false;
		currWarning = 0;
	}

	public void SetTotalDistance(float newTotalDistance)
	{
		if (newTotalDistance != curTotalDistance)
		{
			curTotalDistance = newTotalDistance;
			// Keeps the player marker from being placed beyond the end of a shortened course.
			if (curDistance > curTotalDistance)
			{
				curDistance = curTotalDistance;
			}
			RefreshDistOMeter();
		}
	}

	public void ShowCheckpointText()
	{
		StartCoroutine("MoveCheckpointBanner");
	}

	public void UpdateMetric(bool metric)
	{
		isMetric = metric;
		metriclabel.text = metric ? "KPH" : "MPH";
	}

	private void RefreshDistanceLabel()
	{
		if (distanceLabel)
		{
			// Shows the remaining distance less 60: a total of 1000 and a distance of 300 show
			// "640 m".
			distanceLabel.text = FormatDistance(curTotalDistance - curDistance - 60f);
		}
	}

	private void RefreshDistOMeter()
	{
		if (playerPos && courseMeter)
		{
			playerPos.transform.localPosition = TransformPlayerPosition(curDistance);
		}
		if (opponentPos && courseMeter)
		{
			opponentPos.transform.localPosition = TransformPlayerPosition(curOpponentDistance);
		}
	}

	private void RefreshDistOMeterSolo(float healthLeft)
	{
		if (playerPos && courseMeter)
		{
			playerPos.transform.localPosition = new Vector3(28f, -80f, 0f);
			// Height scales with health plus a fixed 25. The tint runs from green at 100, through
			// yellow at 50, to red at 0: health 75 gives r = 0.5, g = 1, and health 25 gives r =
			// 1, g = 0.5.
			currDistMeterSize.y = origDistMeterHeight * (healthLeft / 100f) + 25f;
			Color color = new Color(0f, 0f, 0f, 1f);
			if (healthLeft < 50f)
			{
				color.r = 1f;
				color.g = 1f - (50f - healthLeft) / 50f;
			}
			else
			{
				color.r = 1f - (healthLeft - 50f) / 50f;
				color.g = 1f;
			}
			distMeterBG.color = color;
			// Restarting the lerp makes it begin from the meter's current scale toward the new
			// target.
			StopCoroutine("LerpDistMeterSize");
			StartCoroutine("LerpDistMeterSize");
		}
	}

	private IEnumerator LerpDistMeterSize()
	{
		float startTime = Time.time;
		Transform courseMeterTransform = courseMeter.transform;
		Transform distMeterBGTransform = distMeterBG.transform;
		Vector3 startSize = courseMeterTransform.localScale;
		while (Time.time < startTime + 1f)
		{
			// The lerp factor is the elapsed seconds, so the resize takes one second. The
			// avalanche marker sits at the meter's top offset minus its current height, and the
			// background copies the meter's scale.
			courseMeterTransform.localScale = Vector3.Lerp(startSize, currDistMeterSize, Time.time - startTime);
			Vector3 temp = distMeterAvalanche.localPosition;
			temp.y = distMeterOffsetFromTop - courseMeterTransform.localScale.y;
			distMeterAvalanche.localPosition = temp;
			distMeterBGTransform.localScale = courseMeterTransform.localScale;
			yield return new WaitForEndOfFrame();
		}
		courseMeter.transform.localScale = currDistMeterSize;
	}

	private void ShowWidget(GameObject widget, bool show)
	{
		if (widget)
		{
			UIWidgetHelper widgetHelper = widget.GetComponent<UIWidgetHelper>();
			if (widgetHelper)
			{
				// Writes ControlVisible only when the state actually changes.
				if (!widgetHelper.ControlVisible && show)
				{
					widgetHelper.ControlVisible = true;
				}
				else if (widgetHelper.ControlVisible && !show)
				{
					widgetHelper.ControlVisible = false;
				}
			}
		}
	}

	/// <summary>
	/// Maps distance to a y on the meter inside courseBorder at each end, clamped at the finish.
	/// Example: meter height 300 and border 10 give a track of 280. Distance 250 of 1000 gives 70,
	/// so y = meterY - 280 + 70 - 10 = meterY - 220.
	/// </summary>
	private Vector3 TransformPlayerPosition(float newDistance)
	{
		float trackLength = courseMeter.transform.localScale.y - courseBorder * 2f;
		float progress = newDistance / curTotalDistance;
		if (newDistance > curTotalDistance)
		{
			progress = 1f;
		}
		progress *= trackLength;
		float y = courseMeter.transform.localPosition.y - trackLength + progress - courseBorder;
		return new Vector3(courseMeter.transform.localPosition.x + courseXOffset, y, courseMeter.transform.localPosition.z);
	}

	private Vector3 TransformPlayerPositionCheckpoint(float newDistance)
	{
		float trackLength = courseMeter.transform.localScale.y - courseBorder * 2f;
		float progress = newDistance % 500f / 500f;
		progress *= trackLength;
		float y = courseMeter.transform.localPosition.y - trackLength + progress - courseBorder;
		return new Vector3(courseMeter.transform.localPosition.x + courseXOffset, y, courseMeter.transform.localPosition.z);
	}

	private void RefreshSplitLabel()
	{
	}

	private void RefreshSpeedOMeter()
	{
		if (targetNeedleSpeed != needleSpeed)
		{
			// The step is Time.time minus lastUpdate, times needleLag / 10000. The needle is
			// clamped so it never passes the target in either direction.
			float step = (Time.time - lastUpdate) * needleLag / 10000f;
			if (targetNeedleSpeed > needleSpeed)
			{
				needleSpeed += step;
				if (needleSpeed > targetNeedleSpeed)
				{
					needleSpeed = targetNeedleSpeed;
				}
			}
			else
			{
				needleSpeed -= step;
				if (needleSpeed < targetNeedleSpeed)
				{
					needleSpeed = targetNeedleSpeed;
				}
			}
			if (animNeedle)
			{
				// Enabling the clip, sampling it at needleSpeed and disabling it again poses the
				// needle at that point without letting the animation play on.
				animNeedle["NeedleRange"].time = needleSpeed;
				animNeedle["NeedleRange"].enabled = true;
				animNeedle.Sample();
				animNeedle["NeedleRange"].enabled = false;
			}
		}
	}

	private void RefreshTimeLabel()
	{
		string text = FormatTime(curTime);
		if (timeLabel)
		{
			timeLabel.text = text;
		}
	}

	private void RefreshSoloTimeLabel()
	{
		string text = curTime.ToString("0.0");
		// A new throb can start only when none is running, and only when the whole second differs
		// from the last one that fired. Example: a time of 9.4 floors to 9, which is in the list.
		if (!throbbingTime)
		{
			foreach (int throbTime in throbTimes)
			{
				if (Mathf.FloorToInt(curTime) == throbTime && currentThrob != throbTime)
				{
					currentThrob = throbTime;
					StartCoroutine("ThrobTime");
				}
			}
		}
		if (timeLabel)
		{
			timeLabel.text = text;
		}
		if (timeLabelSolo)
		{
			timeLabelSolo.text = text;
		}
	}

	/// <summary>
	/// Clears the throb state, so the next run can pulse again at the same seconds.
	/// </summary>
	public void ResetTimeLabel()
	{
		currentThrob = -1;
		throbbingTime = false;
		timeLabelSolo.transform.localScale = new Vector3(100f, 100f, 100f);
		timeLabelSolo.text = string.Empty;
	}

	/// <summary>
	/// Scales the label from 1.5 times its size down to its normal size over one second. After two
	/// more seconds it clears currentThrob, unless a newer throb has replaced it, so the same
	/// second can fire again later.
	/// </summary>
	private IEnumerator ThrobTime()
	{
		throbbingTime = true;
		int myThrobTime = currentThrob;
		Vector3 origSize = timeLabelSolo.transform.localScale;
		float throbStart = Time.time;
		while (Time.time < throbStart + 1f)
		{
			timeLabelSolo.transform.localScale = Vector3.Lerp(origSize * 1.5f, origSize, Time.time - throbStart);
			yield return new WaitForEndOfFrame();
		}
		timeLabelSolo.transform.localScale = origSize;
		throbbingTime = false;
		yield return new WaitForSeconds(2f);
		if (myThrobTime == currentThrob)
		{
			currentThrob = -1;
		}
	}

	private IEnumerator MoveCheckpointBanner()
	{
		float startTime = Time.time;
		Vector3 temp = Vector3.zero;
		while (Time.time < startTime + 2f)
		{
			temp = checkPointGroup.localPosition;
			// Lerping from the current y with a rising factor makes the banner ease toward 225
			// over two seconds. It holds there for 1.5 s, eases back to -200, and is then snapped
			// there exactly.
			temp.y = Mathf.Lerp(temp.y, 225f, (Time.time - startTime) / 2f);
			checkPointGroup.localPosition = temp;
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(1.5f);
		startTime = Time.time;
		while (Time.time < startTime + 2f)
		{
			temp = checkPointGroup.localPosition;
			temp.y = Mathf.Lerp(temp.y, -200f, (Time.time - startTime) / 2f);
			checkPointGroup.localPosition = temp;
			yield return new WaitForEndOfFrame();
		}
		checkPointGroup.localPosition = new Vector3(checkPointGroup.localPosition.x, -200f, checkPointGroup.localPosition.z);
	}

	public void OnPauseClicked()
	{
		GameHud.GetInstance.PlayButtonSound();
		Debug.Log("Pressing Pause button: " + pauseHandler);
		pauseHandler.Pause();
	}
}
