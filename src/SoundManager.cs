/*
 * Music and effects go through two separate AudioSources. The music source loops a single clip,
 * while every effect shares the other source, so starting an effect replaces its clip and cuts off
 * whatever effect was still playing. Each effect method only picks a clip and hands it to Play,
 * which reads the sound volume at that moment. Instance is set in Awake and is how other code
 * reaches these methods.
 */
using System.Collections;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// Plays the game's music and sounds at the volumes of the settings.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        [SerializeField] private AudioSource _musicSource;
        [SerializeField] private AudioSource _soundSource;
        [SerializeField] private AudioClip _music;
        [SerializeField] private AudioClip _buttonClick;
        [SerializeField] private AudioClip _activePerk;
        [SerializeField] private AudioClip _boxAttack;
        [SerializeField] private AudioClip _critAttack;
        [SerializeField] private AudioClip _emptyAttack;
        [SerializeField] private AudioClip _gameOver;
        [SerializeField] private AudioClip _goldboxOpen;
        [SerializeField] private AudioClip _levelComplete;
        [SerializeField] private AudioClip _missAttack;
        [SerializeField] private AudioClip _moneyGain;
        [SerializeField] private AudioClip _monsterDead;
        [SerializeField] private AudioClip _ghostDead;
        [SerializeField] private AudioClip _questComplete;
        [SerializeField] private AudioClip _reloadWeapon;
        [SerializeField] private AudioClip _searchItem;
        [SerializeField] private AudioClip _searchSpaceship;
        [SerializeField] private AudioClip _slotRotate;
        [SerializeField] private AudioClip _swapWeapon;
        [SerializeField] private AudioClip _upgrade;
        [SerializeField] private AudioClip _upgradeSpaceship;
        [SerializeField] private AudioClip _useMedkit;
        [SerializeField] private AudioClip _weaponAttack;
        [SerializeField] private AudioClip _axeAttack;

        public static SoundManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            // This is read every frame, so a change to the music volume setting is heard while the
            // loop plays and not only at the next PlayMusic.
            _musicSource.volume = SettingsManager.MusicVolume;
        }

        public void PlayMusic()
        {
            _musicSource.clip = _music;
            _musicSource.loop = true;
            // The volume is set before Play so the first frames are not heard at whatever volume
            // the source had before.
            _musicSource.volume = SettingsManager.MusicVolume;
            _musicSource.Play();
        }

        public void ButtonClick() => Play(_buttonClick);
        public void ActivePerk() => Play(_activePerk);
        public void BoxAttack() => Play(_boxAttack);
        public void CritAttack() => Play(_critAttack);
        public void EmptyAttack() => Play(_emptyAttack);
        public void GameOver() => Play(_gameOver);
        public void GoldboxOpen() => Play(_goldboxOpen);
        public void LevelComplete() => Play(_levelComplete);
        public void MissAttack() => Play(_missAttack);
        public void MoneyGain() => Play(_moneyGain);
        /// <summary>
        /// Ghosts get their own death clip, and every other family uses the generic one.
        /// </summary>
        public void MonsterDead(MonsterFamily family) => Play(family == MonsterFamily.Ghosts ? _ghostDead : _monsterDead);
        public void QuestComplete() => Play(_questComplete);
        public void ReloadWeapon() => Play(_reloadWeapon);
        public void SearchItem() => Play(_searchItem);
        public void SearchSpaceship() => Play(_searchSpaceship);
        public void SwapWeapon() => Play(_swapWeapon);
        public void Upgrade() => Play(_upgrade);
        public void UpgradeSpaceship() => Play(_upgradeSpaceship);
        public void UseMedkit() => Play(_useMedkit);
        /// <summary>
        /// Weapon types for which IsAxe holds use the axe clip, and all others use the common
        /// attack clip.
        /// </summary>
        public void WeaponAttack(WeaponType type) => Play(type.IsAxe() ? _axeAttack : _weaponAttack);

        /// <summary>
        /// The spinning sound plays for the given time, then stops.
        /// </summary>
        public void SlotRotate(float seconds)
        {
            Play(_slotRotate);
            // The stop is timed and not tied to this clip. If another effect starts on the shared
            // source before the time runs out, that effect is the one stopped.
            StartCoroutine(StopSound(seconds));
        }

        private IEnumerator StopSound(float seconds)
        {
            // WaitForSeconds counts scaled time, so the game speed setting changes the real wait:
            // at a time scale of 2, a wait of 1.5 seconds passes in 0.75 real seconds.
            yield return new WaitForSeconds(seconds);
            _soundSource.Stop();
        }

        private void Play(AudioClip clip)
        {
            _soundSource.clip = clip;
            // Unlike the music, an effect's volume is fixed when it starts, so a settings change
            // applies from the next effect.
            _soundSource.volume = SettingsManager.SoundVolume;
            _soundSource.Play();
        }
    }
}
