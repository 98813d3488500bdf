/*
 * Plays the card reward animation for a reward location. Init must run before Start, because it
 * builds the card models, in reverse order, from the location's card settings. Start reverses the
 * slot list and runs ProcessRewarding, which plays a flash, puts a pooled card into each slot that
 * has a reward, and waits until every card object is deactivated. The coroutine then returns the
 * cards to the pool and raises RewardingIsEnded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class WorldMapRewardMenu : CommonMenu
    {
        [SerializeField] private Image _shine;
        [SerializeField] private Image _whitefade;
        [SerializeField] private List<ReversedCard> _reversedCards;
        [SerializeField] private GameObjectPool _cardPool;

        private RewardLocationSettings _rewardLocationSettings;
        private readonly List<CardInfo> _rewards = new List<CardInfo>();

        public event Action RewardingIsEnded = () => { };

        public void Init(RewardLocationSettings rewardLocationSettings, int locationIndex)
        {
            _rewardLocationSettings = rewardLocationSettings;

            _rewards.Clear();

            foreach (var cardRewardSettings in _rewardLocationSettings.Cards)
            {
                var data = SingletonSettings<Cards>.Instance.GetCardInfo(cardRewardSettings.Id, cardRewardSettings.CardType);
                _rewards.Add(new CardInfo(data.Id, 100, data.Type, data.Rarity));
            }

            // Both this list and the slot list are reversed, and the fill loop walks backward.
            // With three cards, i = 2 pairs the original first slot with the original first card,
            // and that pair is filled first.
            _rewards.Reverse();
        }

        void Start()
        {
            _reversedCards.Reverse();
            StartCoroutine(ProcessRewarding());
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                foreach (var reversedCard in _reversedCards)
                {
                    // The null check skips slots destroyed for lacking a reward. The break means
                    // each Enter press clicks at most one card.
                    if (reversedCard != null && reversedCard.TryClick())
                        break;
                }
            }
        }

        private IEnumerator ProcessRewarding()
        {
            // The loading cursor stays until the end of the coroutine, where it is removed.
            CursorController.Instance.Apply(CursorMode.Loading);
            var tempCards = new List<Card>();
            SoundManager.Instance.GoldboxOpen();
            _shine.gameObject.SetActive(true);
            _shine.color = new Color(1, 1, 1, 0);
            _shine.DOFade(1, .9f);
            _shine.transform.localRotation = Quaternion.identity;
            // The shine turns 180 degrees every 3.8 s in an endless loop until it is killed at the
            // end.
            var rotateTweener = _shine.transform.DOLocalRotate(new Vector3(0, 0, 180), 3.8f, RotateMode.Fast)
                .SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            yield return new WaitForSeconds(0.3f);
            _whitefade.gameObject.SetActive(true);
            // The white fade goes in and out over 0.25 s each way and then hides itself; the
            // following 0.25 s wait ends at its brightest point.
            _whitefade.DOFade(1, .25f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                _whitefade.gameObject.SetActive(false);
            });
            yield return new WaitForSeconds(0.25f);
            for (int i = _reversedCards.Count - 1; i >= 0; i--)
            {
                var card = GetCard(i);
                // A slot with no matching reward is destroyed, not shown.
                if (card == null)
                    Destroy(_reversedCards[i].gameObject);
                else
                {
                    // The card starts collapsed to zero width on the x axis.
                    card.transform.localScale = new Vector3(0f, 1f, 1f);
                    _reversedCards[i].FakeOpen = true;
                    _reversedCards[i].Card = card;
                    _reversedCards[i].Rarity = card.CardRarity;
                    _reversedCards[i].gameObject.SetActive(true);
                    tempCards.Add(card);
                }
            }

            // Resumes only when every shown card object is inactive. With no cards at all, Any is
            // false and the wait ends at once.
            yield return new WaitWhile(() => tempCards.Any(x => x.gameObject.activeSelf));

            _whitefade.gameObject.SetActive(true);
            _whitefade.DOFade(1, .25f).SetLoops(2, LoopType.Yoyo).OnComplete(()=>
            {
                _whitefade.gameObject.SetActive(false);
            });
            yield return new WaitForSeconds(0.25f);
            foreach (var c in tempCards)
            {
                // Each card is opened with false before it goes back to the pool.
                c.Open(false);
                _cardPool.Return(c.gameObject);
            }

            rotateTweener.Kill();
            _shine.gameObject.SetActive(false);
            CursorController.Instance.Remove(CursorMode.Loading);
            RewardingIsEnded();
        }

        private Card GetCard(int index)
        {
            // Returns null when the index is past the configured cards. For example, with 2 cards
            // and 3 slots, index 2 gives null.
            if (_rewardLocationSettings.Cards.Count - 1 < index)
                return null;

            var card = _cardPool.Get().GetComponent<Card>();
            card.SetModel(_rewards[index], true);
            return card;
        }

        public override bool HasCloseButton => false;
    }
}
