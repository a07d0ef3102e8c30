/*
 * Title screen over a 3D start scene. Play starts a coroutine that fades in the overlay while
 * flying the main camera to the scene's "Barn Position", then calls onPlay. The "More games" and
 * "Rate" buttons stay hidden until the configuration loads; after that they log an analytics event
 * and open their configured link. OnGUI also draws an immediate-mode badge button whose texture
 * follows the binding's button state.
 */
using System.Collections;
using com.beltelor.LORVARELGame;
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace Views
{
    public class StartScreen : BaseScreen
    {
        private Action onPlay;
        private GameObject _startScene;

        bool cameraMoveStarted;
        private dfControl fade;
        private Rect giftizButtonRect;

        public StartScreen() : base("StartScreen")
        {
            dfControl playButton = container.Find<dfControl>("Play");
            playButton.Click += (dfControl control, dfMouseEventArgs @event) =>
            {
                Main.root.StartCoroutine(CameraMove());
            };

            fade = container.Find("Fade");

            // Each button is hidden at first. When the configuration loads, it gets a click
            // handler that receives that config, and it becomes visible.
            Action<string, Action<LORVARELConfig>> setupButton = (name, act) => {
                var btn = container.Find(name);
                btn.IsVisible = false;
                LORVARELGame.instance.configuration.onSuccess(cfg => {
                    btn.Click += (control, @event) => act(cfg);
                    btn.IsVisible = true;
                });
            };

            setupButton("More games", cfg => cfg.links.moreGames.each(OpenUrl));
            setupButton("Rate", cfg => cfg.links.rate.each(OpenUrl));

            // Sized from screen height only: at 720 pixels high it is a 144-pixel square set 14.4
            // pixels in from the top-left. It is computed once, so later resizes don't change it.
            giftizButtonRect = new Rect(Screen.height * 0.02f, Screen.height * 0.02f, Screen.height * 0.2f, Screen.height * 0.2f);
        }

        private IEnumerator CameraMove()
        {
            // The flag makes extra Play taps during the move do nothing. Init clears it for the
            // next visit.
            if (!cameraMoveStarted)
            {
                cameraMoveStarted = true;

                var endPos = Helpers.FindSafe(_startScene.transform, "Barn Position");

                // The 1.3 s fade is not awaited, only the 1.5 s camera tween, so the fade has
                // finished by the time onPlay runs.
                Go.to(fade, 1.3f, new GoTweenConfig().floatProp("Opacity", 1));
                yield return Main.root.StartCoroutine(Go.to(
                    Camera.main.transform,
                    1.5f,
                    new GoTweenConfig()
                        .position(endPos.position)
                        .rotation(endPos.rotation)
                        .setEaseType(GoEaseType.SineInOut)
                ).waitForCompletion());

                onPlay();
            }

            yield return null;
        }

        public override void OnGUI()
        {
            base.OnGUI();
            
            GUI.DrawTexture(giftizButtonRect, GetGiftizButtonTexture());
            
            if (GUI.Button(giftizButtonRect, string.Empty, GUIStyle.none))
            {
                GiftizBinding.buttonClicked();
            }
        }
        
        public Texture GetGiftizButtonTexture()
        {
            Texture texture = null;
            
            // Any state not listed leaves the texture null, as Gone does explicitly.
            switch (GiftizBinding.giftizButtonState)
            {
                case GiftizBinding.GiftizButtonState.Gone:
                    texture = null;
                    break;
                
                case GiftizBinding.GiftizButtonState.OK:
                    texture = (Texture)Resources.Load("giftiz_logo");
                    break;
                
                case GiftizBinding.GiftizButtonState.NEW:
                    texture = (Texture) Resources.Load("giftiz_logo_badge");
                    break;
                
                case GiftizBinding.GiftizButtonState.Restart:
                    texture = (Texture)Resources.Load("giftiz_logo_warning");
                    break;
            }
            
            return texture;
        }

        void OpenUrl(string url) {
            LORVARELGame.instance.analytics.Event("External URL", url);
            Application.OpenURL(url);
        }

        public StartScreen Init(Action onPlay) {
            this.onPlay = onPlay;
            
            Settings.RenderSettingsNormal();
            _startScene = ResourceLoader.Instantiate("Prefabs/Start Scene");
            Helpers.RebuildLofts(_startScene);

            Main.lights.SetActive(true);

            cameraMoveStarted = false;
            // The reset is needed because an earlier Play left the fade at opacity 1.
            fade.Opacity = 0;

            return this;
        }

        public override void DeInit()
        {
            Object.Destroy(_startScene);
        }
    }
}
