/*
 * StatisticsPanel fills its text fields once in Start with the StatManager totals and the
 * GameTimer time, so later changes are not shown.
 */
using UnityEngine;
using TMPro;

namespace AlvoRo
{
    public class StatisticsPanel : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI _quests;
        [SerializeField] private TextMeshProUGUI _monsters;
        [SerializeField] private TextMeshProUGUI _rooms;
        [SerializeField] private TextMeshProUGUI _cases;
        [SerializeField] private TextMeshProUGUI _time;

        private void Start()
        {
            _quests.text = Singleton<StatManager>.Instance.TotalQuests.ToString();
            _monsters.text = Singleton<StatManager>.Instance.TotalKills.ToString();
            _rooms.text = Singleton<StatManager>.Instance.TotalRoomsExplored.ToString();
            _cases.text = Singleton<StatManager>.Instance.TotalCasesOpened.ToString();
            var time = GameTimer.Instance.CurrentTime;
            // Splits the seconds into hours, minutes and whole seconds, dropping the fraction.
            // Example: 3725.9 gives 1 hour with 125.9 left, then 2 minutes with 5.9 left, then 5
            // seconds, shown as "01:02:05"; D2 pads to two digits, but hours above 99 print more.
            var hours = (int)time/3600;
            time -= hours*3600;
            var minutes = (int)time/60;
            time -= minutes*60; 
            var seconds = (int)time;
            _time.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
        }
    }
}
