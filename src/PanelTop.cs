/*
 * Animates the score and shows the gem status. AddPoints raises the target total and restarts a
 * repeating timer. Every 0.05 s the timer moves the shown value toward that target, and SetPoints
 * draws each step with zero padding. The gem methods show or hide the gem image, glow and progress
 * fill, and pass those image references to GameSets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelTop : MonoBehaviour
{
	public Text pointsCounter_txt;
	int points;
	int previousPoints;
	int differencePointAmount = 1;
	public Text gemsCounter_txt;
	
	public Image gem_img;
	public Image gemAnim1_img;
	public Image gemAnim2_img;
	public GameObject gemGlow;
	public Image gemProgress;


	public void Show(bool status)
	{
		gameObject.SetActive(status);
	}

	void OnEnable()
	{
		points = 0;
		previousPoints = 0;
		gemsCounter_txt.text = string.Empty;
		
		ResetPoints();

		gem_img.gameObject.SetActive(false);
		gemGlow.SetActive(false);
		gemProgress.gameObject.SetActive(false);
		GameSets.Instance.gemTreasure = gem_img;
		
	}

	public void SetGem(Sprite sp)
	{
		gem_img.gameObject.SetActive(true);
		gemProgress.gameObject.SetActive(true);
		SetGemProgress(1f);

		gem_img.sprite = sp;
		gem_img.enabled = true;
		gemGlow.SetActive(true);

		
		gemAnim1_img.gameObject.SetActive(false);
		gemAnim2_img.gameObject.SetActive(false);
		gemAnim1_img.sprite = sp;
		gemAnim2_img.sprite = sp;
		GameSets.Instance.gemTreasureAnim_1 = gemAnim1_img;
		GameSets.Instance.gemTreasureAnim_2 = gemAnim2_img;
	}

	public void ResetPoints()
	{
		points = 0;
		previousPoints = 0;
		SetPoints(points);
	}

	public void AddPoints(int value)
	{
		this.points += value;
		
		// Each step is a tenth of the gap between shown and target points, and at least 1. For
		// example, going from 0 to 250 gives steps of 25, so it takes ten ticks.
		this.differencePointAmount = Mathf.Max(1, (int)((this.points - this.previousPoints) / 10f));

		float spanSpeed = 0.05f;
		CancelInvoke("AddingByTime");
		InvokeRepeating("AddingByTime", spanSpeed, spanSpeed);
	}

	void AddingByTime()
	{
		if (this.previousPoints < this.points)
		{
			this.previousPoints += this.differencePointAmount;
			SetPoints(this.previousPoints);
		}
		else
		{
			CancelInvoke("AddingByTime");
			// Once the shown value reaches or passes the target, the timer stops and the exact
			// total is drawn.
			SetPoints(this.points);
		}
	}

	void SetPoints(int pointCounter)
	{
		// Storing the drawn value here means the next animation continues from what is currently
		// shown.
		previousPoints = pointCounter;

		string stringToShow = "0000";

		string pointToString = pointCounter.ToString();
		// This removes one fewer zero than the number has digits, and at most all four. For example,
		// 42 becomes "000" plus "42", which shows as 00042.
		stringToShow = stringToShow.Remove(0, Mathf.Min(pointToString.Length-1, stringToShow.Length));

		pointsCounter_txt.text = "<color='#F0F0F0'>" + stringToShow + "</color>" +
			"<color='#FFFFFF'>" + pointToString+ "</color>";
	}


	public void SetGemProgress(float percent)
	{
		// The fill is inverted, so a progress of 1 gives an empty fill.
		gemProgress.fillAmount = 1f - percent;
	}

	public void ResetGemStatus()
	{
		gem_img.enabled = false;
		gemProgress.fillAmount = 0;
		gemsCounter_txt.text = string.Empty;
		gemGlow.SetActive(false);
	}

	public int GetPoints()
	{
		return points;
	}

	public void ShowGemStatus(bool status)
	{
		gemProgress.gameObject.SetActive(status);
		gem_img.gameObject.SetActive(status);
		gemGlow.SetActive(status);
	}
}
