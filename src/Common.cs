/*
 * Singleton holding shared scene references; CommentPanel reads currentQuestion from it when
 * setting up reply panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class Common : Singleton<Common>
{
    public FadeHandler stateFadeHandler, popupFadeHandler, buttonsFadeHandler;
    public GameState informationPopupState;
    public DashboardPopupState dashboard;
    public Draggable draggable;

    public QuestionStruct currentQuestion;

    public Text debugText;
}
