/*
 * Shows a storyline dialog one phrase at a time. Each phrase types out letter by letter, its title
 * is localized, the talk bubble flips toward the speaker, and two side portraits slide, fade and
 * swap sprites. SetStorylineLocationSettings must run before Start, because Start and every later
 * update read the current phrase from those settings. A click or Enter first finishes the typing
 * at once and then advances to the next phrase. Past the last phrase it raises DialogEnded and
 * ignores later clicks. Portrait tweens are targeted at their Image, so a later update can
 * complete and kill them before starting new ones.
 */
#region


using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion


namespace AlvoRo
{
    public class DialogMenu: CommonMenu, IPointerClickHandler
    {
        /// <summary>
        /// Per-portrait state: its side, its rest and shown positions, the last sprite id applied,
        /// and any running sprite-swap coroutine with the sprite to restore when it stops.
        /// </summary>
        private class ImageSettings
        {
            public DirectionOfImage Direction;
            public Image            Image;
            /// <summary>
            /// Compared with the next phrase's id, so a portrait resets and slides in again only
            /// when its sprite id changes.
            /// </summary>
            public string           LastSprite;
            public Vector3          StartPos;
            public Vector3          EndPos;
            public Coroutine        Animation;
            public Sprite           AfterAnimationSprite;
        }

        /// <summary>
        /// With the speed-based text tween this is characters per second: at 30, a 60-character
        /// phrase types out in 2 seconds.
        /// </summary>
        [SerializeField]
        private float            _letterPerSecondPrint;

        /// <summary>
        /// Added to the left portrait's start position and subtracted from the right one's, so the
        /// two slide in mirrored directions.
        /// </summary>
        [SerializeField]
        private Vector3          _imageShift;

        [SerializeField]
        private float            _imagesAnimationDuration;

        [SerializeField]
        private TextMeshProUGUI  _title;

        [SerializeField]
        private TextMeshProUGUI  _visibleText;

        [SerializeField]
        private TextMeshProUGUI  _hiddenText;

        [SerializeField]
        private Image            _leftImage;

        [SerializeField]
        private Image            _rightImage;

        [SerializeField]
        private Transform        _talkBubble;

        /// <summary>
        /// Starts with an empty handler, so raising it without subscribers does not throw.
        /// </summary>
        public event Action      DialogEnded = () => { };

        private StorylineLocationSettings _storylineLocationSettings;

        /// <summary>
        /// White with zero alpha; portraits fade from and back to this color.
        /// </summary>
        private readonly Color   _startImageColor  = new Color(1f, 1f, 1f, 0);
        private readonly Color   _normalImageColor = new Color(1f, 1f, 1f, 1f);
        /// <summary>
        /// Applied to the portrait on the side that is not speaking.
        /// </summary>
        private readonly Color   _fadedImageColor  = new Color(0.35f, 0.35f, 0.35f, 1f);

        /// <summary>
        /// True while a phrase is still typing. PrintCurrentPhrase sets it and the tween's
        /// completion clears it, so it decides whether a click finishes the text or advances.
        /// </summary>
        private bool             _isFirstClick     = true;
        /// <summary>
        /// Zero-based index into Phrases; the localization key uses it plus one.
        /// </summary>
        private int              _currentPhraseIndex;

        private Tweener          _currentPhraseTween;

        private Dictionary<DirectionOfImage, ImageSettings> _images =
            new Dictionary<DirectionOfImage, ImageSettings>();

        /// <summary>
        /// Set once the click past the last phrase ends the dialog, so further clicks do nothing.
        /// </summary>
        private bool _dialogEnded;

        public void SetStorylineLocationSettings( StorylineLocationSettings storylineLocationSettings )
        {
            _storylineLocationSettings = storylineLocationSettings;
            // Restarts from the first phrase whenever new settings are given.
            _currentPhraseIndex        = 0;
        }

        public override void OnCloseButtonClick()
        {
            DialogEnded();
        }

        public void OnPointerClick( PointerEventData eventData )
        {
            if ( _dialogEnded )
            {
                return;
            }

            //first click - instant phrase print
            if ( _currentPhraseTween != null && _isFirstClick )
            {
                // Killing the tween and writing the full localized phrase into both texts
                // completes the print in one step; this click does not advance.
                _currentPhraseTween.SafeKill();
                _visibleText.text = GetCurrentPhrase();
                _hiddenText.text  = GetCurrentPhrase();
                _isFirstClick     = false;
                return;
            }

            //clicks after first
            if ( _currentPhraseIndex < _storylineLocationSettings.Phrases.Count - 1 )
            {
                _currentPhraseIndex++;
            }
            else
            {
                // Set before raising the event, so any later click returns at the top.
                _dialogEnded = true;
                DialogEnded();
                return;
            }

            // Refreshes the bubble, title and portraits before typing, so they match the new
            // phrase as soon as it starts.
            UpdateTalkBubble();
            UpdateTitle();
            UpdateImages();
            PrintCurrentPhrase();
        }

        protected override void Awake()
        {
            base.Awake();

            // Built in Awake because it reads the portraits' scene positions; Default maps to the
            // left image and Inverted to the right one.
            _images = new Dictionary<DirectionOfImage, ImageSettings>
            {
                {
                    DirectionOfImage.Default, new ImageSettings
                    {
                        Image    = _leftImage,
                        StartPos = _leftImage.transform.localPosition,
                        EndPos   = _leftImage.transform.localPosition + _imageShift,
                        Direction = DirectionOfImage.Default,
                    }
                },
                {
                    DirectionOfImage.Inverted, new ImageSettings
                    {
                        Image    = _rightImage,
                        StartPos = _rightImage.transform.localPosition,
                        EndPos   = _rightImage.transform.localPosition - _imageShift,
                        Direction = DirectionOfImage.Inverted,
                    }
                },
            };

            // Clears the texts and makes both portraits transparent until Start applies the first
            // phrase.
            _title.text      = string.Empty;
            _visibleText.text = string.Empty;
            _hiddenText.text = string.Empty;

            _rightImage.color = _startImageColor;
            _leftImage.color = _startImageColor;
        }

        /// <summary>
        /// Runs after Awake, so the settings must be given in between and Phrases must not be
        /// empty.
        /// </summary>
        void Start()
        {
            UpdateTalkBubble();
            UpdateTitle();
            UpdateImages();
            PrintCurrentPhrase();
        }

        private void UpdateTalkBubble()
        {
            var phrase = _storylineLocationSettings.Phrases[_currentPhraseIndex];

            // A negative x scale mirrors the bubble: Default keeps scale 1 and Inverted flips it
            // to -1.
            var xDirection = phrase.DirectionOfTalkBubble == DirectionOfImage.Default
                ? 1
                : -1;

            _talkBubble.localScale = new Vector3( xDirection, 1, 1 );
        }

        private void UpdateTitle()
        {
            var phrase = _storylineLocationSettings.Phrases[_currentPhraseIndex];
            // A null or empty title id clears the title instead of asking for a localization.
            _title.text = string.IsNullOrEmpty( phrase.TitleLocalizationId )
                ? string.Empty
                : Singleton<LocalizationManager>.Instance.Get( phrase.TitleLocalizationId );
        }

        private void UpdateImages()
        {
            var phrase = _storylineLocationSettings.Phrases[_currentPhraseIndex];

            foreach ( var kvp in _images )
            {
                UpdateImage( kvp.Value, phrase );
            }
        }

        private void UpdateImage( ImageSettings settings, PhraseSettings phrase )
        {
            var image = settings.Image;
            // The portrait on the bubble's side stays at full color and the other is dimmed.
            var color = settings.Direction == phrase.DirectionOfTalkBubble
                ? _normalImageColor
                : _fadedImageColor;

            // The non-speaking side stops its sprite-swap animation, which restores its resting
            // sprite.
            if ( settings.Direction != phrase.DirectionOfTalkBubble )
            {
                StopAnimation( settings );
            }

            // Passing true completes this image's running move and fade tweens before killing
            // them, so the new sequence starts from their end values.
            image.DOKill( true );

            var newSprite = settings.Direction == DirectionOfImage.Default
                ? phrase.LeftImageId
                : phrase.RightImageId;

            // A changed id also ends any swap animation. A non-empty new id puts the portrait back
            // at its start position, transparent, so it slides and fades in again.
            if ( newSprite != settings.LastSprite )
            {
                StopAnimation( settings );
                // An emptied id keeps the image where it is, so it slides out from there.
                if ( !string.IsNullOrEmpty( newSprite ) )
                {
                    image.transform.localPosition = settings.StartPos;
                    image.color                   = _startImageColor;
                }
            }

            // Slides the portrait back to its start while fading it out during the first half of
            // the move.
            if ( string.IsNullOrEmpty( newSprite ) )
            {
                DOTween.Sequence()
                       .Append( image.transform.DOLocalMove( settings.StartPos, _imagesAnimationDuration ) )
                       .Insert( 0, image.DOColor( _startImageColor, _imagesAnimationDuration / 2 )
                                        .SetEase( Ease.Linear ) )
                       .SetTarget( image )
                       .Play();
            }
            else
            {
                // This id is shown as two sprites alternated by a coroutine. The coroutine starts
                // only for the speaking side and only when none is already running, and the first
                // sprite is restored when it stops.
                if ( newSprite == "base" )
                {
                    var sprite1 = Sprites.GetSprite( "base_off" );
                    var sprite2 = Sprites.GetSprite( "base_on" );
                    image.sprite = sprite1;
                    image.SetNativeSize();

                    if ( settings.Direction == phrase.DirectionOfTalkBubble && settings.Animation == null )
                    {
                        settings.Animation            = StartCoroutine( AnimationCoroutine( image, sprite1, sprite2 ) );
                        settings.AfterAnimationSprite = sprite1;
                    }
                }
                else
                {
                    var sprite = Sprites.GetSprite( newSprite );
                    image.sprite = sprite;
                    image.SetNativeSize();
                }

                // Moves the portrait to its shown position over the full duration, while its color
                // reaches normal or dimmed in the first half.
                DOTween.Sequence()
                       .Append( image.transform.DOLocalMove( settings.EndPos, _imagesAnimationDuration ) )
                       .Insert( 0, image.DOColor( color, _imagesAnimationDuration / 2 )
                                        .SetEase( Ease.Linear ) )
                       .SetTarget( image )
                       .Play();
            }

            // Stored even when empty, so a later non-empty id counts as a change.
            settings.LastSprite = newSprite;
        }

        private void PrintCurrentPhrase()
        {
            // Stops the previous phrase's typing and clears both texts before starting over.
            if ( _currentPhraseTween != null )
            {
                _currentPhraseTween.SafeKill();
                _visibleText.text = string.Empty;
                _hiddenText.text  = string.Empty;
            }

            var currentPhrase = GetCurrentPhrase();
            // The hidden text holds the whole phrase from the start, while the visible text types
            // toward it.
            _hiddenText.text  = currentPhrase;
            _currentPhraseTween = _visibleText.DOText( currentPhrase, _letterPerSecondPrint )
                                              .SetSpeedBased()
                                              .SetEase( Ease.Linear )
                                              .OnComplete( () =>
                                              {
                                                  _isFirstClick = false;
                                              } );

            // Set after the tween is created, so the first click during typing completes the
            // phrase.
            _isFirstClick = true;
        }

        private string GetCurrentPhrase()
        {
            // The key joins the storyline id, padded to three digits, with the one-based phrase
            // number: id 7 at index 0 gives storyline_007.1.
            var id = $"storyline_{_storylineLocationSettings.Id:D3}.{_currentPhraseIndex + 1}";
            return Singleton<LocalizationManager>.Instance.Get( id );
        }

        private IEnumerator AnimationCoroutine( Image image, params Sprite[] sprites )
        {
            // Loops until StopCoroutine is called, showing each sprite for 0.4 seconds.
            while ( true )
            {
                foreach ( var sprite in sprites )
                {
                    image.sprite = sprite;
                    image.SetNativeSize();
                    yield return new WaitForSeconds( 0.4f );
                }
            }
        }

        private void StopAnimation( ImageSettings settings )
        {
            // Acts only when a coroutine is stored; clearing the field lets UpdateImage start a
            // new one later.
            if ( settings.Animation != null )
            {
                StopCoroutine( settings.Animation );
                settings.Image.sprite = settings.AfterAnimationSprite;
                settings.Animation    = null;
            }
        }

        public override void OnEnterPressed()
        {
            // The click handler never reads its event data, so Enter passes null and behaves like
            // a click.
            OnPointerClick( null );
        }
    }
}
