/*
 * StatPanel writes one StatManager total into its text field, chosen by the serialized statType
 * string; nothing changes until UpdateState is called.
 */
using UnityEngine;
using TMPro;

namespace AlvoRo
{
    public class StatPanel : MonoBehaviour
    {
        [SerializeField] private string statType;
        [SerializeField] private TextMeshProUGUI barValue;

        /// <summary>
        /// The keys "monsters", "quests", "rooms" and "cases" each select one total; any other
        /// value leaves the text unchanged.
        /// </summary>
        public void UpdateState()
        {
            if (statType == "monsters")
            {
                barValue.text = Singleton<StatManager>.Instance.TotalKills.ToString();
            }

            if (statType == "quests")
            {
                barValue.text = Singleton<StatManager>.Instance.TotalQuests.ToString();
            }
            if (statType == "rooms")
            {
                barValue.text = Singleton<StatManager>.Instance.TotalRoomsExplored.ToString();
            }
            if (statType == "cases")
            {
                barValue.text = Singleton<StatManager>.Instance.TotalCasesOpened.ToString();
            }
        }
    }
}
