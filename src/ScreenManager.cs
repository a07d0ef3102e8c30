/*
 * Keeps a list of registered screens and a single current screen, and passes Unity's Update, OnGUI
 * and FixedUpdate calls and root resize events to the current screen only. Both ShowScreen
 * overloads tear down the current screen before enabling the next one, so at most one screen is
 * current. The teardown disables the screen, calls DeInit and stops coroutines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Views;

public class ScreenManager {
  private readonly dfControl _root;

  public BaseScreen currentScreen;
  private List<BaseScreen> list = new List<BaseScreen>();

  public ScreenManager(dfControl root) {
    _root = root;
    root.SizeChanged += (control, value) => SizeChanged();
  }

  private void SizeChanged() {
    if (currentScreen != null) currentScreen.SizeChanged();
  }

  public void AddScreen(BaseScreen screen) {
    list.Add(screen);
    screen.Disable();
  }

  /// <summary>
  /// The screen is hidden before DeInit destroys its scene objects. Stopping every coroutine on
  /// Main.root also ends ones a screen started there, such as a camera move.
  /// </summary>
  public void RemoveScreen() {
    if (currentScreen != null) {
      currentScreen.Disable();
      currentScreen.DeInit();
      Main.root.StopAllCoroutines();
      currentScreen = null;
    }
  }

  public void ShowScreen(BaseScreen screen) {
    RemoveScreen();
    EnableScreen(screen);
  }

  public void ShowScreen(Func<BaseScreen> createScreen) {
    RemoveScreen();
    BaseScreen screen = createScreen();
    EnableScreen(screen);
  }

  /// <summary>
  /// PositionContainer runs again because the root may have been resized while this screen was not
  /// current and got no SizeChanged.
  /// </summary>
  private void EnableScreen(BaseScreen screen) {
    currentScreen = screen;
    screen.Enable();
    screen.PositionContainer();
    screen.LogView();

    Helpers.GUIConfig(_root);
  }

  public T GetScreen<T>() where T : BaseScreen {
    foreach (BaseScreen s in list) {
      var x = s as T;
      if (x != null) {
        return x;
      }
    }
    throw new Exception("This screen was not created");
  }

  public void Update() {
    if (currentScreen == null) return;
    currentScreen.Update();

    if (Input.GetKeyDown(KeyCode.Escape)) {
      currentScreen.ExecuteBackClick();
    }
  }

  public void OnGUI() {
    if (currentScreen == null) return;
    currentScreen.OnGUI();
  }

  public void FixedUpdate() {
    if (currentScreen == null) return;
    currentScreen.FixedUpdate();
  }
}
