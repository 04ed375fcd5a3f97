using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EvsaVan
{
    public class PrefabPhotobooth : MonoBehaviour
    {
        public string photoName;
        public string photoDescription;

        public CanvasGroup flashLayer;
        public float flashSpeed = 2;

        public bool captureActive;

        public Texture2D photo;
        public GameObject photoPreview;

        public GameObject photoWatermark;

        public GameObject photoUI;
        public List<GameObject> hideLayers;

        public CaptureAndSave snapShot;
        public string imagePath;

        public Asset asset;
        public Prefab prefab;




        // ==========
        private void Awake()
        {
            // Looks up CaptureAndSave again in OnEnable, in case the one in the scene has changed.
            snapShot = FindObjectOfType<CaptureAndSave>();
            prefab = this.GetComponent<Prefab>();

            HideWatermarks();
            HidePreviewPhoto();
        }

        public void OnEnable()
        {

            // just a nice addition that makes sure watermarks are hidden
            // and the preview photo is not shown. Sometimes the user can hide
            // these images temporarily, this just calls them fresh when it gets displayed again
            HideWatermarks();
            HidePreviewPhoto();

            snapShot = FindObjectOfType<CaptureAndSave>();
            // Subscribed while enabled and removed in OnDisable, so a disabled booth never takes
            // screenshots.
            CaptureAndSaveEventListener.onScreenShotInvoker += OnScreenShot;
        }

        void OnDisable()
        {
            CaptureAndSaveEventListener.onScreenShotInvoker -= OnScreenShot;
            // disabling stops the capture and flash, so a photo can be taken again
            captureActive = false;
        }

        public void PopulatePrefab()
        {
            asset = this.GetComponent<Prefab>().asset;
        }

        // ==========
        public void TakePhoto()
        {
            // this is to stop the user taking two photos at the same time
            if (captureActive == false)
            {
                // Stays true until Flash finishes or the booth is disabled, so taps during the
                // capture and flash do nothing.
                captureActive = true;
                // The camera image is paused so the shot matches what is on screen.
                Vuforia.VuforiaRenderer.Instance.Pause(true);
                StartCoroutine(CapturePicture());
            }

        }

        // ==========
        void OnScreenShot(Texture2D tex2D)
        {
            Debug.Log("Screenie!");
            photo = tex2D;
            photoPreview.GetComponent<RawImage>().texture = photo;
        }


        // ==========
        IEnumerator CapturePicture()
        {
            // hide any layers that might obscure the view
            foreach (var g in hideLayers)
            {
                g.SetActive(false);
            }

            // Waits until the hidden layers have left the rendered frame before showing the
            // watermarks.
            yield return new WaitForEndOfFrame(); //vital, must sleep until next full frame
            ShowWatermarks();

            // The texture comes back through OnScreenShot, which sets photo.
            snapShot.GetFullScreenShot();

            // The watermarks have to stay visible until this captured frame has been rendered.
            yield return new WaitForEndOfFrame(); //vital, must sleep until next full frame

            HideWatermarks(); //need to hide, as their always visible when saving...
            ShowPreviewPhoto();


            // show layers again
            foreach (var g in hideLayers)
            {
                g.SetActive(true);
            }
            StartCoroutine(Flash());
            // Waits one second so OnScreenShot can deliver the texture before it is saved.
            yield return new WaitForSeconds(1);

            //============================================
            //Save The image, permanent storage
            imagePath = SaveImageToGallery(this.photo, photoName, photoDescription);

            photoPreview.GetComponent<RawImage>().texture = photo;

        }

        IEnumerator Flash()
        {
            flashLayer.alpha = 1;
            // With flashSpeed 2, the flash fades out over about 0.5 s.
            while (flashLayer.alpha > 0)
            {
                flashLayer.alpha -= Time.deltaTime * flashSpeed;
                yield return null;
            }

            flashLayer.alpha = 0;
            yield return new WaitForEndOfFrame(); //vital, must sleep until next full frame
            captureActive = false;
            yield return null;

        }

        // ==========
        public void HidePreviewPhoto()
        {
            // Hiding the preview also resumes the Vuforia camera that TakePhoto paused.
            photoPreview.SetActive(false);
            // this starts back up the  vuforia rendering the image
            Vuforia.VuforiaRenderer.Instance.Pause(false); // false means unpause 
        }

        // ==========
        public void ShowPreviewPhoto()
        {
            photoPreview.SetActive(true);
        }

        // ==========
        public void HideWatermarks()
        {
            photoWatermark.SetActive(false);
        }

        // ==========
        public void ShowWatermarks()
        {
            photoWatermark.SetActive(true);
        }

        // ==========
        public string SaveImageToGallery(Texture2D a_Texture, string a_Title, string a_Description)
        {
            string status = "captured";

            // The save file name prefix comes from photoName. The title and description parameters
            // are not used.
            snapShot.FILENAME_PREFIX = this.photoName;
            snapShot.SaveTextureToGallery(a_Texture);

            return status;
        }







    }
}
