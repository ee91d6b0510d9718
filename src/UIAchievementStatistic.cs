/*
 * Each time the panel is enabled, it refills the labels from GameData's lifetime combat and coin
 * counters, so the numbers are current whenever it opens.
 */
using UnityEngine;

public class UIAchievementStatistic : MonoBehaviour
{
	public UILabel damage;
	public UILabel building;
	public UILabel car;
	public UILabel chariot;
	public UILabel airplane;
	public UILabel gain;
	public UILabel death;
	
	void OnEnable()
	{
		damage.text = GameData.damage.ToString();
		building.text = GameData.destroyedBuilding.ToString();
		car.text = GameData.destroyedCar.ToString();
		chariot.text = GameData.destroyedChariot.ToString();
		airplane.text = GameData.destroyedAirplane.ToString();
		gain.text = GameData.collectedCoin.ToString();
		death.text = GameData.deathCount.ToString();
	}
}
