/*
 * Reveals a label's text a few characters at a time. Update advances a fractional position by real
 * elapsed time times charsPerSecond. It steps over markup symbols so they appear whole. It then
 * writes the revealed prefix, led by a tag in the label's original colour. Reset and Complete only
 * set flags, which Update applies on the next frame.
 */
using UnityEngine;

[ RequireComponent( typeof( UILabel ) ) ]
public class UITypewriter : MonoBehaviour {
  public int charsPerSecond = 30;
  public string text;
  UILabel label;

  string _text
  {
    get { return text != null ? text : string.Empty; }
    set { text = value; }
  }

  float _progress = 0f;
  float prevtime;
  int currentChar;
  bool fComplete = false;
  bool fReset = false;
  string startColor = "[241c1c]";

  void Awake()
  {
    prevtime = Time.realtimeSinceStartup;
    label = GetComponent<UILabel>();
    // Turns the label's colour into a tag; a colour of (1, 0.5, 0) gives "[FF8000]". The label is
    // then made white so that the tag alone sets the text colour.
    startColor = string.Format( "[{0:X2}{1:X2}{2:X2}]", Mathf.RoundToInt( label.color.r * 255 ), Mathf.RoundToInt( label.color.g * 255 ), Mathf.RoundToInt( label.color.b * 255 ) );
    label.color = Color.white;

    Reset();
  }

  public bool isComplete{
    get {
      // Compares the fractional position, so this becomes true once all of the text is revealed,
      // either over time or through Complete.
      return _progress >= _text.Length;
    }
  }

  public int progress {
    // Counts the label's whole text, including the colour tag, not only the revealed characters.
    get { return label != null && label.text != null ? label.text.Length : 0; }
  }

  public void Complete() {
    fComplete = true;
  }

  void Update() {
    if (fComplete) {
      fComplete = false;
      _progress = _text.Length;
      currentChar = _text.Length;
      if (label != null) {
        label.text = startColor + _text;
      }
    }

    if (fReset) {
      fReset = false;
      if (label != null) {
        label.text = string.Empty;
      }
      _progress = 0f;
      currentChar = 0;
    }

    float currentTime = Time.realtimeSinceStartup;
    float delta = currentTime - prevtime;
    prevtime = currentTime;

    // Clamps each step to between 0 and 1/15 second, so a pause or a clock jump reveals at most 2
    // characters at 30 per second.
    if (delta < 0.0f) {
      delta = 0.0f;
    } else if (0.06666667f < delta) {
      delta = 0.06666667f;
    }

    if (_progress >= _text.Length)
      return;

    _progress += delta * charsPerSecond;

    if (_progress >= _text.Length) {
      currentChar = _text.Length;
      _progress = _text.Length;
    } else {
      // Moves the character index forward until it catches up with the position. When a symbol
      // such as a colour tag is parsed, its length is added to the position so that markup takes
      // no reveal time. For example, a 0.05 second frame at 30 characters per second raises the
      // position by 1.5.
      while (currentChar + 1 < _progress) {
        int prev = currentChar;
        if (label.supportEncoding && NGUIText.ParseSymbol( _text, ref currentChar )) {
          int offset = currentChar - prev;
          _progress += offset;
          if (currentChar >= _text.Length)
            break;
        }
        else ++currentChar;
      }
      if (currentChar >= _text.Length) {
        currentChar = _text.Length;
      }
    }

    // Trims backslashes from both ends of the revealed prefix before the colour tag is put in
    // front.
    label.text = startColor + _text.Substring( 0, currentChar ).Trim( new char[] { '\\' } );
  }

  public void Reset() {
    fReset = true;
  }
}
