/*
 * Runs a horizontal swipe carousel over a small set of recycled question panels, each showing the
 * question at its Question.index in a list that grows batch by batch from ClientManager. Update
 * stays idle until the first batch arrives in InitQuestions. After that, a touch inside the
 * vertical band of bounds drags every panel together in OnDrag. On release, OnDragComplete either
 * picks a neighbour through GetNextTarget or snaps back, and UpdateAutoDrag then slides all panels
 * until the current one sits at x = 0. The panel that falls behind is moved ahead and reloaded,
 * and showing the last loaded question requests the next batch.
 */
using System.Collections.Generic;
using UnityEngine;

public class Draggable : MonoBehaviour
{
    [HideInInspector]
    public PlayGameState playGameState;
    [HideInInspector]
    public Transform currentPanel;
    /// <summary>
    /// Horizontal screen-pixel distance, measured from where dragging started, that a release must
    /// reach to change question; shorter drags snap back.
    /// </summary>
    public float deltaTrigger = 50;
    public float minDragDelta = 5;


    /// <summary>
    /// isDragTesting means a touch began inside the band but has not yet moved minDragDelta;
    /// isDragging means the panels follow the finger.
    /// </summary>
    private bool isDragTesting;
    private bool isDragging;
    private Vector2 previousTouch;
    /// <summary>
    /// Screen x where dragging began and where the touch ended; OnDragComplete uses their
    /// difference to decide the swipe.
    /// </summary>
    private float startPoint;
    private float finishPoint;
    /// <summary>
    /// Debug counters shown by UpdateText, together with goalReachedCount.
    /// </summary>
    private int startCount;
    private int moveCount;
    private int stopCount;

    /// <summary>
    /// Speed of the automatic slide, in local units per second.
    /// </summary>
    public float autoSpeed = 500;
    /// <summary>
    /// autoSwappingPanels marks a slide to a new question and returnToCenter marks a snap back.
    /// While either is set, touch input is ignored and UpdateAutoDrag runs each frame.
    /// </summary>
    private bool autoSwappingPanels;
    private bool returnToCenter;
    public Transform parentCanvas;

    /// <summary>
    /// Only y and height are read: a touch must begin at a screen y from bounds.y to bounds.y +
    /// height, which is 1000 to 3000 pixels with these defaults.
    /// </summary>
    public Rect bounds = new Rect(-1000, 1000, 2000, 2000);
    /// <summary>
    /// Only x is used, as the panels' reference scale in GetMotionScale.
    /// </summary>
    public Vector3 normalScale = new(0.8625f, 0.8625f, 1f);

    public List<Transform> questionPanels;

    private Rect touchRect = new Rect(0, 0, 3, 3);
    private List<QuestionStruct> questions;
    /// <summary>
    /// Set while a batch request is in flight, so UpdatePanel does not request another.
    /// </summary>
    private bool waiting;
    /// <summary>
    /// currentIndex is the index given to the last recycled panel in GetNextTarget; previousIndex
    /// is the highest such index already counted for AdManager.
    /// </summary>
    private int currentIndex;
    private int previousIndex;
    /// <summary>
    /// Keeps Update idle until InitQuestions has run.
    /// </summary>
    private bool init = true;

    private int goalReachedCount;

    void Start()
    {
        waiting = true;
        playGameState = (PlayGameState)FindObjectOfType(typeof(PlayGameState));
        ClientManager.Instance.GetRandomQuestions(InitQuestions);
    }

    float GetMotionScale()
    {
        // Converts screen motion to local panel units. With a canvas scale of 0.43125 the factor
        // is 0.8625 / 0.43125 = 2, so a 10 pixel drag moves the panels 20 units.
        return normalScale.x/parentCanvas.localScale.x;
    }

    void InitQuestions(List<QuestionStruct> newQuestions)
    {
        this.LoadQuestions(newQuestions);

        // Picked before the panels are shifted, so it is the panel nearest world x = 0 in the
        // scene layout.
        currentPanel = GetClosestPanel();

        for(int i = 0; i < questionPanels.Count; i++)
        {
            // List order sets the indexes: the first panel gets -1, before the first question, so
            // it is hidden; the second shows question 0 and the third question 1.
            UpdatePanel(i - 1, questionPanels[i]);
            // Moves every panel 490 units right, the same spacing GetNextTarget uses. The
            // returnToCenter flag below then slides them back, so the current panel enters from
            // the right.
            questionPanels[i].localPosition += new Vector3(490, 0, 0);
        }

        Singleton<Common>.Instance.currentQuestion = currentPanel.GetComponent<Question>().question;

        init = false;

		returnToCenter = true;
    }

    void LoadQuestions(List<QuestionStruct> newQuestions)
    {
        // Also the callback for each further batch, which is appended after the loaded questions.
        // waiting stays set while the panels are refreshed, so that does not ask for another.
        if(questions == null)
        {
            questions = new List<QuestionStruct>();
        }

        for(int i = 0; i < newQuestions.Count; i++)
        {
            questions.Add(newQuestions[i]);
        }

        for(int i = 0; i < questionPanels.Count; i++)
        {
            // Re-applying each panel's own index fills panels that were hidden past the end of the
            // old list.
            UpdatePanel(questionPanels[i].GetComponent<Question>().index, questionPanels[i]);
        }

        waiting = false;
    }

    void UpdatePanel(int newIndex, Transform panel)
    {
        Question question = panel.GetComponent<Question>();

        question.index = newIndex;

        if (question.index.IsBetween(0, questions.Count))
        {
            question.Set(questions[question.index]);
            panel.gameObject.SetActive(true);

            // Showing the last loaded question requests another batch, unless one is on its way.
            if (question.index + 1 == questions.Count && !waiting)
            {
                waiting = true;
                ClientManager.Instance.GetRandomQuestions(LoadQuestions);
            }
        }
        else
        {
            panel.gameObject.SetActive(false);
        }
    }

    Transform GetClosestPanel()
    {
        // The first panel always passes the -1 check, so at least one panel is required. Later
        // panels replace it only when strictly closer to world x = 0, so ties keep the earlier
        // panel.
        int closestIndex = -1;
        float closestDistToZero = 0;
        for(int i = 0; i < questionPanels.Count; i++)
        {
            if(Mathf.Abs(questionPanels[i].position.x) < closestDistToZero || closestIndex == -1)
            {
                closestIndex = i;
                closestDistToZero = Mathf.Abs(questionPanels[i].position.x);
            }
        }

        return questionPanels[closestIndex];
    }

    Transform GetPanelOnLeft()
    {
        // Returns the first panel in list order whose index is greater than the current one, that
        // is, a panel holding a later question.
        for (int i = 0; i < questionPanels.Count; i++)
        {
            if (currentPanel == questionPanels[i])
            {
                continue;
            }

            if (currentPanel.GetComponent<Question>().index < questionPanels[i].GetComponent<Question>().index)
            {
                return questionPanels[i];
            }
        }

        return null;
    }

    Transform GetPanelOnRight()
    {
        // Mirror of GetPanelOnLeft: returns the first panel holding a lower index than the current
        // one.
        for (int i = 0; i < questionPanels.Count; i++)
        {
            if (currentPanel == questionPanels[i])
            {
                continue;
            }

            if (currentPanel.GetComponent<Question>().index > questionPanels[i].GetComponent<Question>().index)
            {
                return questionPanels[i];
            }
        }

        return null;
    }

    int GetCurrentIndex()
    {
        // Returns the position of currentPanel in questionPanels, or 0 when it is not in the list.
        for(int i = 0; i < questionPanels.Count; i++)
        {
            if(questionPanels[i] == currentPanel)
            {
                return i;
            }
        }

        return 0;
    }

    void UpdateDrag()
    {
        if(currentPanel == null)
        {
            currentPanel = GetClosestPanel();
            return;
        }

        // Touch input is ignored while a slide is running.
        if (autoSwappingPanels || returnToCenter)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            var pos = touch.position;
            // Shifts by one pixel so the 3 by 3 touchRect surrounds the touch point. previousTouch
            // and startPoint use the same shifted values, so deltas are unaffected.
            pos.x--;
            pos.y--;

            touchRect.position = pos;

            if (touch.phase == TouchPhase.Began)
            {
                previousTouch = pos;

                // Only a touch that begins inside the band can become a drag. Other touches still
                // end in OnDragComplete, which then just recentres.
                if (IsIntersecting())
                {
                    isDragTesting = true;
                    isDragging = false;
                    startPoint = pos.x;
                    finishPoint = pos.x;
                    startCount++;
                }
            }
            else if (touch.phase == TouchPhase.Moved)
            {
                moveCount++;

                if (isDragTesting)
                {
                    // Movement under minDragDelta from where the touch began stays a tap. The start
                    // point is reset here, so the threshold distance does not count toward
                    // deltaTrigger.
                    if (Vector2.Distance(pos, previousTouch) >= minDragDelta)
                    {
                        isDragTesting = false;
                        isDragging = true;
                        startPoint = pos.x;
                        finishPoint = pos.x;
                        previousTouch = pos;
                    }
                }

                // Also runs on the Moved event that crossed the threshold, but previousTouch was
                // just reset, so that first delta is zero.
                if (isDragging)
                {
                    OnDrag(pos);
                    previousTouch = pos;
                }

            }
            else if(touch.phase == TouchPhase.Ended)
            {
                finishPoint = pos.x;
                stopCount++;
                OnDragComplete();
            }
        }
    }

    void OnDrag(Vector2 pos)
    {
        if (currentPanel == null)
        {
            currentPanel = GetClosestPanel();
        }

        // Copies one y into both points so the delta below is purely horizontal.
        pos.y = currentPanel.localPosition.y;
        previousTouch.y = pos.y;

        // Movement since the last Moved event, in local units.
        var delta = (pos - previousTouch) * GetMotionScale();

        // Move all panels horizontally
        for (int i = 0; i < questionPanels.Count; i++)
        {
            var position = questionPanels[i].localPosition;
            position.x += delta.x;
            questionPanels[i].localPosition = position;
        }
    }

    void OnDragComplete()
    {
        // Positive when the finger moved right. With deltaTrigger 50: start 300 and finish 240
        // give -60, which shows the next question if one is loaded; -30 snaps back.
        var delta = (finishPoint - startPoint);
        if (isDragging && delta >= deltaTrigger && CanGetOld())
        {
            autoSwappingPanels = true;
            returnToCenter = false;
            // A rightward swipe brings back the earlier question.
            GetNextTarget(false);
        }
        else if (isDragging && delta <= -deltaTrigger && CanGetNew())
        {
            autoSwappingPanels = true;
            returnToCenter = false;
            GetNextTarget(true);
        }
        else
        {
            autoSwappingPanels = false;
            returnToCenter = true;
        }

        // Clears the gesture so the next Began starts fresh.
        isDragging = false;
        isDragTesting = false;
        startPoint = 0;
        finishPoint = 0;
    }

    void GetNextTarget(bool movingLeft)
    {
        var oldPanel = currentPanel;
        // Both neighbours are found before currentPanel changes, so they are relative to the old
        // current panel.
        var rightPanel = GetPanelOnRight();
        var leftPanel = GetPanelOnLeft();

        float dir = 1;
        Transform toUpdate = null;

        // Moving left, the panel with the later question becomes current and the one with the
        // earlier question is recycled ahead of it with the question after. Moving right does the
        // reverse.
        if (movingLeft && CanGetNew())
        {
            this.currentPanel = leftPanel;
            toUpdate = rightPanel;
            dir = 1;
        }
        else if (!movingLeft && CanGetOld())
        {
            this.currentPanel = rightPanel;
            toUpdate = leftPanel;
            dir = -1;
        }

        if (toUpdate != null)
        {
            // The recycled panel is placed one 490-unit spacing beyond the new current panel, on
            // the side away from the old one.
            var pos = currentPanel.localPosition;
            pos.x += 490 * dir;
            toUpdate.localPosition = pos;

            var currentQuestion = currentPanel.GetComponent<Question>();

            // Example: the new current panel shows question 5, so the recycled panel gets 6 when
            // moving left or 4 when moving right. An index outside the list hides the panel in
            // UpdatePanel.
            currentIndex = currentQuestion.index + (dir > 0 ? 1 : -1);

            UpdatePanel(currentIndex, toUpdate);

            Singleton<Common>.Instance.currentQuestion = currentQuestion.question;
        }
        else
        {
            Debug.Log("Not swapped!");
        }
    }

    bool CanGetOld()
    {
        if (currentPanel.GetComponent<Question>().index > 0)
            return true;

        return false;
    }

    bool CanGetNew()
    {
        // True only when a later question is already loaded; a batch still being fetched does not
        // count.
        if (currentPanel.GetComponent<Question>().index + 1 < questions.Count)
            return true;

        return false;
    }

    bool IsIntersecting()
    {
        return touchRect.y >= bounds.y && touchRect.y <= (bounds.y + bounds.height);
    }

    void Update()
    {
        // if not initialized yet, then ignore
        if(init)
        {
            return;
        }

        // handle any drag
        if (!autoSwappingPanels && !returnToCenter)
        {
            // UpdateDrag can set a slide flag on release; the checks below then start the slide in
            // the same frame.
            UpdateDrag();
        }

        // if is swapping then update panels changes
        if (autoSwappingPanels)
        {
            UpdateAutoDrag();
        }
        else if(returnToCenter)
        {
            // Both modes use the same movement; only OnAutoDragComplete treats them differently.
            UpdateAutoDrag();
        }

        // control gui
        UpdateText();
    }

    /// <summary>
    /// Writes the gesture counters to the shared debug text every frame.
    /// </summary>
    void UpdateText()
    {
        Singleton<Common>.Instance.debugText.text = "START: " + startCount + "\nFIN: " + stopCount + "\n CHANGE: " + moveCount + "\nGOALS: " + goalReachedCount;
    }

    void UpdateAutoDrag()
    {
        if (currentPanel == null)
        {
            currentPanel = GetClosestPanel();
        }

        var dir = new Vector3();

        // Moves toward x = 0. Mathf.Sign returns 1 for zero, but the Min below then makes the step
        // zero.
        dir.x = -Mathf.Sign(currentPanel.localPosition.x);
        // Clamped to the remaining distance so the panel never overshoots. At x = 490, autoSpeed
        // 500 and a 0.02 s frame, the step is -10, and the last step lands exactly on 0.
        var step = Mathf.Min(Mathf.Abs(currentPanel.localPosition.x), autoSpeed * Time.deltaTime) * dir;

        for (int i = 0; i < questionPanels.Count; i++)
        {
            questionPanels[i].localPosition += step;
        }

        if (Mathf.Abs(currentPanel.localPosition.x) <= 0.1f)
        {
            goalReachedCount++;
            OnAutoDragComplete();
        }
    }

    void OnAutoDragComplete()
    {
        // The ad counter advances only when a higher recycled index is reached, so swiping back
        // over seen questions does not count again.
        if (currentIndex > previousIndex)
        {
            Singleton<AdManager>.Instance.UpdateCounter();
            previousIndex = currentIndex;
        }

        // Only a completed swap notifies PlayGameState; a snap back does not.
        if (autoSwappingPanels)
        {
            playGameState.OnQuestionChanged();
        }

        autoSwappingPanels = false;
        returnToCenter = false;
        isDragging = false;
        isDragTesting = false;
        finishPoint = 0;
        startPoint = 0;
    }

    public bool HasControl()
    {
        // Also true during a drag; Question checks this to block votes while the panels move.
        return autoSwappingPanels || returnToCenter || isDragging;
    }

    public bool InsertQuestion(QuestionStruct qs)
    {
        if (currentPanel == null)
        {
            return false;
        }

        Question q = currentPanel.GetComponent<Question>();

        if(q == null)
        {
            return false;
        }

        int newIndex = q.index;

        if (!newIndex.IsBetween(0, questions.Count))
        {
            return false;
        }

        // Placed right after the current question, so the questions that followed shift up by one.
        questions.Insert(newIndex + 1, qs);

        // Set before GetNextTarget so the slide to the new question starts on the next Update.
        autoSwappingPanels = true;

        // CanGetNew is true after the insert, so this swaps to the following panel and loads the
        // recycled panel with index + 2, the question that used to follow.
        GetNextTarget(true);

        // The new current panel still shows the question that was at this index before the insert,
        // so it and the current question are set explicitly.
        Question q2 = currentPanel.GetComponent<Question>();
        q2.Set(qs);
        Singleton<Common>.Instance.currentQuestion = qs;
        // The panel may be hidden if the current question was the last one.
        q2.gameObject.SetActive(true);

        return true;
    }

}
