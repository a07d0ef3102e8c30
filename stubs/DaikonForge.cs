// Stand-in for the Daikon Forge GUI (df* classes): controls are MonoBehaviours in the scene, found by
// name; the host raises their clicks.
using System.Linq;
using UnityEngine;

public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);

public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public class dfMouseEventArgs {
  public dfControl Source;
  public dfMouseEventArgs(dfControl source) { Source = source; }
}

public class dfControl : MonoBehaviour {
  public event MouseEventHandler Click;
  public event MouseEventHandler DoubleClick;
  public event PropertyChangedEventHandler<Vector2> SizeChanged;
  public int zindex;
  bool isVisible = true;
  Vector2 size;

  public float Opacity { get; set; } = 1;
  public Vector2 RelativePosition { get; set; }
  public float Width { get { return size.x; } }
  public float Height { get { return size.y; } }

  public Vector2 Size {
    get { return size; }
    set {
      size = value;
      if (SizeChanged != null) SizeChanged(this, value);
    }
  }

  // Shown only while it, its object and every parent control are visible and enabled.
  public bool IsVisible {
    get {
      dfControl parent = transform.parent == null ? null : transform.parent.GetComponent<dfControl>();
      return isVisible && enabled && gameObject.activeInHierarchy && (parent == null || parent.IsVisible);
    }
    set { isVisible = value; }
  }

  public void OnClick(dfMouseEventArgs args) {
    if (Click != null) Click(this, args);
  }

  public void OnDoubleClick(dfMouseEventArgs args) {
    if (DoubleClick != null) DoubleClick(this, args);
  }

  public dfControl Find(string name) { return Find<dfControl>(name); }

  public T Find<T>(string name) where T : dfControl {
    return gameObject.Tree(false).Skip(1).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null && c.name == name);
  }

  public void AddControl(dfControl child) { child.transform.parent = transform; }
}

public class dfPanel : dfControl {}

public class dfLabel : dfControl {
  public string Text;
}

public class dfButton : dfControl {
  public string Text;
}

/// <summary>
/// The body is empty here, so nothing draws or lays out the controls; in Daikon Forge this manager
/// renders the GUI and routes input to it.
/// </summary>
public class dfGUIManager : MonoBehaviour {}
