/*
 * Fills an info-panel prefab from its Asset and runs its media. PopulatePrefab copies the title,
 * subtitle, description and quiz text into UI fields. CheckVideo loads a movie and audio from the
 * active bundle when the asset names them, and the header image is loaded only when there is no
 * movie. Update fades the info canvas in while showCanvas is set and out when it is cleared, and
 * deactivates the canvas once its alpha is 0. HideTakeover closes everything: it resets the video,
 * hides the parent container and un-pauses Vuforia rendering.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EvsaVan
{
    /// <summary>
    /// The Prefab on the same object supplies the asset that PopulatePrefab reads.
    /// </summary>
    [RequireComponent(typeof(Prefab))]
    public class PrefabInfoBox : MonoBehaviour
    {
        // The core of our data is the asset field
        public Asset asset;
        public GameSystem gameSystem;

        public Dictionary<string, string> meta;
        public Texture2D image;
        public Texture2D background;
        public string movie;
        public string descriptionTitle = "<b>Why Is it Here?</b>";
        public AudioClip soundClip;
        public AudioSource soundPlayer;
        public CanvasGroup infoCanvas;
        public bool showCanvas;

        public Texture2D videoLoadingImage;
        public Text textTitle;
        public Text textSubtitle;
        public Text textDescription;
        public Text textQuestion;
        public Text textAnswer;
        public Text textChoice;
        public RawImage imageHeader;
        public MediaPlayerCtrl videoControl;
        public GameObject videoToggle;
        public GameObject answerToggle;
        public GameObject soundController;
        public Prefab prefab;


        // ==========
        public void Awake()
        {
            gameSystem = GameSystem.instance;
        }

        public void Start()
        {
            // The canvas starts fully transparent with showCanvas set, so Update fades it in from
            // the first frame.
            answerToggle.SetActive(false);
            infoCanvas.alpha = 0;
            showCanvas = true;
        }

        public void PopulatePrefab()
        {
            prefab = GetComponent<Prefab>();
            asset = prefab.asset;

            textTitle.text = asset.title;
            textSubtitle.text = asset.subtitle;
            // Rich text: the heading is shown at size 49 on its own line above the asset
            // description.
            textDescription.text = "<size=49>" + descriptionTitle + "</size>\n" + asset.description;
            textQuestion.text = asset.meta.question;
            textAnswer.text = asset.meta.answer;
            textChoice.text = asset.meta.choice;


            // Runs first, so the video and audio state is set before the header image is chosen.
            CheckVideo();

            // if this asset doesnt have a movie, then its a pic...
            if (asset.meta.movie == null)
            {
                // The image name must match an asset in the active bundle. Otherwise the bundle's
                // Default_banner.jpg is used.
                if (gameSystem.activeBundle.BundleResource.Contains(asset.image))
                {
                    imageHeader.texture = gameSystem.activeBundle.BundleResource.LoadAsset<Texture2D>(asset.image);
                }
                else
                {
                    imageHeader.texture = gameSystem.activeBundle.BundleResource.LoadAsset<Texture2D>("Default_banner.jpg");
                }
            }
        }

        public void CheckVideo()
        {
            if (asset.meta.movie != null)
            {
                // activate video object, so we can run video scripts
                videoControl.transform.gameObject.SetActive(true);

                // Shows the loading image in the video surface until the movie's own frames
                // replace it.
                videoControl.transform.GetComponent<RawImage>().texture = videoLoadingImage;
                videoControl.Load(asset.meta.movie);


                // An exact, case-sensitive match: only the string "true" enables autoplay. Any
                // other value pauses the video and shows its play toggle.
                if (asset.meta.autoplay == "true")
                {
                    videoControl.m_bAutoPlay = true;
                }
                else
                {
                    PauseVideo();
                }

                //turn off the image, we have a video
                imageHeader.color = new Color(0, 0, 0, 1);
            }

            if (asset.meta.audio != string.Empty)
            {
                // Audio is used only when the bundle contains the named clip. If it does not, the
                // sound controller keeps its current active state.
                if (gameSystem.activeBundle.BundleResource.Contains(asset.meta.audio))
                {
                    soundClip = gameSystem.activeBundle.BundleResource.LoadAsset<AudioClip>(asset.meta.audio);
                    soundController.SetActive(true);
                }
            }

        }

        public void PlayAudio()
        {
            // The clip is reassigned on each call, and playback then toggles: one tap plays and
            // the next pauses.
            soundPlayer.clip = this.soundClip;
            if (!soundPlayer.isPlaying)
            {
                soundPlayer.Play();
            }
            else
            {
                soundPlayer.Pause();
            }
        }

        // Update is called once per frame
        public void Update()
        {
            // This runs before the fade-in check, so a canvas with showCanvas set is reactivated
            // in the same frame.
            if (infoCanvas.alpha == 0 && infoCanvas.transform.gameObject.activeSelf)
            {
                infoCanvas.transform.gameObject.SetActive(false);
            }

            if (showCanvas && infoCanvas.alpha < 1)
            {
                //activate game object, so we can run animations on it
                infoCanvas.transform.gameObject.SetActive(true);
                // At 5 per second a fade-in takes about 0.2 s. For example, at 60 fps each frame
                // adds about 0.083, so it takes about 12 frames.
                infoCanvas.alpha += Time.deltaTime * 5;
            }

            if (!showCanvas && infoCanvas.alpha > 0)
            {
                // Fading out is twice as fast, about 0.1 s. Once alpha hits 0, the next Update
                // deactivates the canvas.
                infoCanvas.alpha -= Time.deltaTime * 10;
            }
        }

        public void HideTakeover()
        {
            showCanvas = false;
            infoCanvas.alpha = 0;
            videoControl.SeekTo(0);
            videoToggle.SetActive(false);
            // Deactivating the parent also disables the Prefab on this object, which runs
            // HidePrefab. The next line calls HidePrefab again directly.
            this.transform.parent.gameObject.SetActive(false);
            prefab.HidePrefab();
            Vuforia.VuforiaRenderer.Instance.Pause(false); // false means unpause 

        }

        public void OnEnable()
        {
            // Every time the object is re-enabled, the panel fades in again and video playback
            // restarts.
            showCanvas = true;
            PlayVideo();

        }

        public void PauseVideo()
        {
            videoToggle.SetActive(true);
            videoControl.Pause();
        }

        public void PlayVideo()
        {
            videoToggle.SetActive(false);
            videoControl.Play();
        }
    }
}
