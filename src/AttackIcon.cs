using TMPro;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// The badge of a monster's attack on its battle panel: the damage it deals this turn.
    /// </summary>
    public class AttackIcon : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _damage;

        private MonsterAvatar _monster;

        public void Init(MonsterAvatar monster)
        {
            _monster = monster;
            _monster.OnTurn += Refresh;
            gameObject.SetActive(true);
            Refresh();
        }

        public void Clear()
        {
            if (_monster != null)
            {
                _monster.OnTurn -= Refresh;
                _monster = null;
            }

            gameObject.SetActive(false);
        }

        private void Refresh() => _damage.text = _monster.Damage.ToString();

        private void OnDestroy() => Clear();
    }
}
