using System;
using System.Collections.Generic;
using System.Linq;
using AlvoRo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>Builds the game's one scene, as Unity loads it from the scene file.</summary>
    public static class SceneBuilder
    {
        public static void Build()
        {
            var roots = new List<GameObject>();

            GameObject camera = Root(roots, "Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            // A screen-space canvas: the size of the screen, with screen coordinates as its world ones.
            GameObject canvas = Object.Instantiate(Resources.Load<GameObject>("Scene/Canvas"), camera.transform, false);
            canvas.name = "Canvas";
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);

            Root(roots, "GameManager", typeof(GameManager));
            Root(roots, "ScreenManager", typeof(ScreenManager));
            Root(roots, "MenuManager", typeof(MenuManager));
            Root(roots, "SoundManager", typeof(SoundManager));
            Root(roots, "CursorController", typeof(CursorController));
            Root(roots, "CustomCanvasScaler", typeof(CustomCanvasScaler));
            Root(roots, "KeyManager", typeof(KeyManager));
            Root(roots, "ParticleManager", typeof(ParticleManager));
            Root(roots, "FlyingObjsManager", typeof(FlyingObjsManager));
            Root(roots, "FxLabelManager", typeof(FxLabelManager));
            Root(roots, "TutorialManager", typeof(TutorialManager));
            Root(roots, "WorldMapFactory", typeof(WorldMapFactory));
            // The Steam root outlives a restart, so a rebuilt scene keeps the one it has.
            if (!Engine.RootObjects.Any(r => r.name == "SteamManager"))
            {
                Root(roots, "SteamManager", typeof(SteamManager), typeof(SteamAchievements));
            }

            foreach (GameObject root in roots)
            {
                Prefabs.FillAll(root);
            }


            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
        }

        /// <summary>The world map's layer: its nodes, icon and decorations meet the wave, not each other.</summary>
        public const int WorldMapLayer = 8;

        /// <summary>
        /// Registers the builder, so that SceneManager.LoadScene builds the scene again, and sets the
        /// project's layer collisions.
        /// </summary>
        public static void Register()
        {
            SceneManager.SceneBuilder = Build;
            Physics2D.IgnoreLayerCollision(WorldMapLayer, WorldMapLayer);
        }

        /// <summary>
        /// A root object, from its scene data "Scene/&lt;name&gt;" where the scene sets values or
        /// children that code looks up, else blank.
        /// </summary>
        private static GameObject Root(List<GameObject> roots, string name, params Type[] components)
        {
            GameObject go;
            if (Resources.Load<TextAsset>("Scene/" + name) != null)
            {
                GameObject data = Resources.Load<GameObject>("Scene/" + name);
                data.SetActive(false);
                go = Object.Instantiate(data);
                go.name = name;
            }
            else
            {
                go = new GameObject(name);
                go.SetActive(false);
            }

            foreach (Type type in components.Where(t => go.GetComponent(t) == null))
            {
                go.AddComponent(type);
            }

            roots.Add(go);
            return go;
        }
    }
}
