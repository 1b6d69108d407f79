/*
 * Typewriter message box. The public Show stores the text and callbacks, clears the label and
 * hides the arrow; StartMessage then waits 0.5 s, starts Message and shows the arrow one frame
 * later. Message puts the saved player name in place of "<name>" and adds one character every 0.1
 * s with a key sound, until the whole text is shown or _onSkip is set. OnClickNext uses _onSkip in
 * two steps: a click while typing shows the full text, and a click after typing hides the arrow
 * and runs messageFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Manager;
using PrimeFramework.Semantic;
using JALRERA.Utility;

public class MessageBox : MonoBehaviour {
    public Text txtCharacterName;
    public Text txtMessage;
    public Button btnNextArrow;
    private bool _onSkip = false;
    private string _messageText;
    private System.Action _messageFinished;
    private System.Action _messageTextEnd;

    void Start () {
        // Loops a value from 1 to -1 and back every 0.5 s; ArrowAnimation adds each value to the
        // arrow's y, so the arrow bobs.
        iTween.ValueTo(btnNextArrow.gameObject,iTween.Hash("from",1f,"to",-1f,"islocal",true,"time",0.5f,"onupdate","ArrowAnimation","onupdatetarget",gameObject,"looptype",iTween.LoopType.pingPong));
    }

    void Show(System.Action messageFinished = null, System.Action messageTextEnd = null)
    {
        _messageFinished = messageFinished;
        _messageTextEnd = messageTextEnd;
        btnNextArrow.gameObject.SetActive(false);
        txtMessage.text = string.Empty;
        StartCoroutine(StartMessage());
    }
	

    public void Show(string message, System.Action messageFinished = null,System.Action messageTextEnd = null, bool isBoy = true)
    {
        _messageText = message;
        Show(messageFinished,messageTextEnd);
    }

    void ArrowAnimation(float value)
    {
        Vector3 pos = btnNextArrow.transform.localPosition;
        pos.y  += value;
        btnNextArrow.transform.localPosition = pos;
    }

    IEnumerator StartMessage()
    {
        yield return new  WaitForSeconds(0.5f);
        StartCoroutine(Message());
        yield return null;
        btnNextArrow.gameObject.SetActive(true);
    }

    IEnumerator Message()
    {
        txtMessage.text = string.Empty;
        // The replacement is written back into _messageText, so the loop compares the typed text
        // against the text with the name already filled in.
        _messageText = _messageText.Replace("<name>",Database.Instance.SaveData.BaseData.Name);
        _onSkip = false;
        int messageIndex = 0;

        // For an empty message the loop never runs; otherwise it stops when messageIndex reaches
        // the text's length and the two strings match.
        while(txtMessage.text != _messageText && !_onSkip)
        {
            SoundManager.PlaySE("KeybordType");
            txtMessage.text += _messageText[messageIndex];
            messageIndex++;
            yield return new WaitForSeconds(0.1f);
        }

        // Writes the full text whether typing finished or was skipped, and in both cases
        // _messageTextEnd runs.
        txtMessage.text = _messageText;
        if(_messageTextEnd != null)
            _messageTextEnd();

        // Leaves the flag set, so the next OnClickNext takes the finishing path.
        _onSkip = true;
    }



    public void OnClickNext()
    {
        if(_onSkip == false)
        {
            // Only raises the flag; the typing loop sees it on its next pass, up to 0.1 s later.
            _onSkip = true;
            return;
        }
        SoundManager.PlaySE("OK");
        btnNextArrow.gameObject.SetActive(false);
        if(_messageFinished != null)
            _messageFinished();

    }
}
