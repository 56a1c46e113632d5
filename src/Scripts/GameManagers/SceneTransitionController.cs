/*
 * Plays a full-screen transition animation and a loader view on the UI canvas, and orders scene
 * loads around them. Awake finds the canvas tagged "UICanvas", instantiates both prefabs as its
 * last children so they draw above the other UI, and caches the transition's Animator. The
 * coroutines pair the "end" and "start" triggers with fixed waits, so each animation has time to
 * play before a load begins or the screen opens again. RefreshGameWorld keeps only the requested
 * world map loaded additively and unloads the other known map scenes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace LorroRa
{
    public class SceneTransitionController : MonoBehaviour
    {
        /// <summary>
        /// Set true by EndTransition and false by StartTransition.
        /// </summary>
        [HideInInspector] public bool IsAnimating;
        /// <summary>
        /// True from the start of an additive map load until the load operation's completed
        /// callback runs.
        /// </summary>
        [HideInInspector] public bool IsWorldMapLoading;
        public GameObject sceneTransitionPrefab;
        private GameObject sceneTransition;
        public LoaderView loaderPrefab;
        private LoaderView loaderView;
        private Animator animator;
        private Canvas canvas;


        private void Awake()
        {
            // A GameObject with this tag and a Canvas must exist when Awake runs.
            canvas = GameObject.FindGameObjectWithTag("UICanvas").GetComponent<Canvas>();

            if (sceneTransition == null)
            {
                sceneTransition = Instantiate(sceneTransitionPrefab, canvas.transform);
                sceneTransition.transform.SetAsLastSibling();
            }

            if (loaderView == null)
            {
                loaderView = Instantiate(loaderPrefab, canvas.transform);
                loaderView.transform.SetAsLastSibling();
            }

            animator = sceneTransition.GetComponent<Animator>();
        }

        private void Start()
        {
            // Moved to the last position again because UI created after Awake would otherwise draw
            // over the transition.
            sceneTransition.transform.SetAsLastSibling();
        }

        public string GetCurrentAnimation()
        {
            // Name of the first clip on layer 0; indexing [0] throws when that layer reports no
            // clip info.
            return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
        }

        public void StartTransition()
        {
            sceneTransition.transform.SetAsLastSibling();
            animator.SetTrigger("start");
            IsAnimating = false;
        }

        public void EndTransition()
        {
            sceneTransition.transform.SetAsLastSibling();
            animator.SetTrigger("end");
            IsAnimating = true;
        }

        public void LoadSceneInstant(int scene)
        {
            SceneManager.LoadScene(scene);
        }

        /// <summary>
        /// Fades the sounds and plays "end", then waits 1.5 s. Build index 1 then loads directly
        /// without the loader; any other index shows the loader, plays "start" and waits another
        /// 1.5 s before the loader takes over the load.
        /// </summary>
        public IEnumerator LoadScene(int scene)
        {
            MonoSingleton<SoundManager>.Instance.FadeOutSounds();
            EndTransition();
            yield return new WaitForSeconds(1.5f);

            if (scene == 1)
            {
                LoadSceneInstant(scene);
                yield break;
            }

            loaderView.gameObject.SetActive(true);
            StartTransition();
            yield return new WaitForSeconds(1.5f);
            loaderView.LoadScene(scene);
        }

        /// <summary>
        /// The second half of LoadScene, without fading the sounds or playing "end" first.
        /// </summary>
        public IEnumerator OnNewGameStoryLoading(int scene)
        {
            loaderView.gameObject.SetActive(true);
            StartTransition();
            yield return new WaitForSeconds(1.5f);
            loaderView.LoadScene(scene);
        }

        /// <summary>
        /// Covers and then uncovers the screen 1.5 s later without loading anything.
        /// </summary>
        public IEnumerator RefreshScene()
        {
            EndTransition();
            yield return new WaitForSeconds(1.5f);
            StartTransition();
        }

        public IEnumerator FadeOutScene()
        {
            // Only a short wait, so a caller that yields on this resumes just after the trigger is
            // set.
            EndTransition();
            yield return new WaitForSeconds(0.1f);
        }

        public void RefreshGameWorld(string worldMapID)
        {
            // An empty ID leaves every loaded scene as it is.
            if (worldMapID == "")
            {
                return;
            }

            // Each known map scene that is loaded and differs from the request is unloaded; for
            // example, with "sokara" loaded and "golnir" requested, sokara is unloaded and golnir
            // is loaded. The unloads are not awaited before the new load starts.
            if (SceneManager.GetSceneByName("isle_of_druids").isLoaded && !"isle_of_druids".Equals(worldMapID))
            {
                SceneManager.UnloadSceneAsync("isle_of_druids");
            }

            if (SceneManager.GetSceneByName("sokara").isLoaded && !"sokara".Equals(worldMapID))
            {
                SceneManager.UnloadSceneAsync("sokara");
            }

            if (SceneManager.GetSceneByName("golnir").isLoaded && !"golnir".Equals(worldMapID))
            {
                SceneManager.UnloadSceneAsync("golnir");
            }

            if (SceneManager.GetSceneByName("great_steppes").isLoaded && !"great_steppes".Equals(worldMapID))
            {
                SceneManager.UnloadSceneAsync("great_steppes");
            }

            if (SceneManager.GetSceneByName("uttaku").isLoaded && !"uttaku".Equals(worldMapID))
            {
                SceneManager.UnloadSceneAsync("uttaku");
            }

            if (SceneManager.GetSceneByName("akatsurai").isLoaded && !"akatsurai".Equals(worldMapID))
            {
                SceneManager.UnloadSceneAsync("akatsurai");
            }

            if (SceneManager.GetSceneByName("feathered_lands").isLoaded && !"feathered_lands".Equals(worldMapID))
            {
                SceneManager.UnloadSceneAsync("feathered_lands");
            }

            if (!SceneManager.GetSceneByName(worldMapID).isLoaded)
            {
                IsWorldMapLoading = true;
                SceneManager.LoadSceneAsync(worldMapID, LoadSceneMode.Additive).completed += (operation) =>
                {
                    IsWorldMapLoading = false;
                };
            }
        }
    }
}
