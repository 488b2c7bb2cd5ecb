/*
 * Animates the money and reputation counters. It waits for the game manager, takes its current
 * values as a baseline and then turns every change event into a queued from-to step. Each counter
 * has its own queue and at most one coroutine, which shows a floating delta notice, flies it into
 * the counter, then counts the label from the old value to the new one before taking the next
 * step. Disabling tears all of this down, and enabling again re-reads the baseline.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace SpaceWash.UI
{
    public class StatsTracerUI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _moneyText;
        [SerializeField] private TextMeshProUGUI _reputationText;
        [SerializeField] private TextMeshProUGUI moneyNoticeTemplate;
        [SerializeField] private TextMeshProUGUI reputationNoticeTemplate;
        [SerializeField] private RectTransform noticeParent;
        [SerializeField] private float holdSeconds = 0.8f;
        [SerializeField] private float flySeconds = 0.3f;
        [SerializeField] private float countSeconds = 0.35f;
        // Upward offset from the counter center. Positive moves upward and negative downward.
        [SerializeField] private float spawnHeight = 80f;
        [SerializeField] private Color moneyGainColor = new Color(0.15f, 1f, 0.4f);
        [SerializeField] private Color reputationGainColor = new Color(0.15f, 0.65f, 1f);
        [SerializeField] private Color lossColor = new Color(1f, 0.2f, 0.2f);
        private struct Operation { public float from, to; }

        private readonly Queue<Operation> moneyQueue = new Queue<Operation>();
        private readonly Queue<Operation> reputationQueue = new Queue<Operation>();
        private readonly List<GameObject> spawned = new List<GameObject>();
        private GameManager manager;
        private float observedMoney, observedReputation;
        private bool moneyRunning, reputationRunning;

        private void OnEnable() { StartCoroutine(Bind()); }
        private IEnumerator Bind()
        {
            if (moneyNoticeTemplate != null) moneyNoticeTemplate.gameObject.SetActive(false);
            if (reputationNoticeTemplate != null) reputationNoticeTemplate.gameObject.SetActive(false);
            while (GameManager.MANAGER == null) yield return null;
            manager = GameManager.MANAGER;
            observedMoney = manager.Money; observedReputation = manager.Reputation;
            SetValue(_moneyText, observedMoney); SetValue(_reputationText, observedReputation);
            manager.OnBalanceChanged += MoneyChanged; manager.OnReputationChanged += ReputationChanged;
        }
        void MoneyChanged()
        { float now = manager.Money; if (now == observedMoney) return;
          moneyQueue.Enqueue(new Operation { from = observedMoney, to = now });
          observedMoney = now; if (!moneyRunning) { moneyRunning = true; StartCoroutine(Process(true)); } }
        void ReputationChanged()
        { float now = manager.Reputation; if (now == observedReputation) return;
          reputationQueue.Enqueue(new Operation { from = observedReputation, to = now });
          observedReputation = now; if (!reputationRunning) { reputationRunning = true; StartCoroutine(Process(false)); } }

        private static void SetValue(TMP_Text label, float value)
        { if (label != null) label.text = value.ToString("0.##", CultureInfo.InvariantCulture); }

        private IEnumerator Process(bool money)
        {
            Queue<Operation> queue = money ? moneyQueue : reputationQueue;
            TextMeshProUGUI target = money ? _moneyText : _reputationText;
            TextMeshProUGUI template = money ? moneyNoticeTemplate : reputationNoticeTemplate;
            while (queue.Count > 0)
            {
                Operation op = queue.Dequeue();
                // A decrease always gets the loss colour, and an increase gets that counter's own
                // gain colour.
                Color color = op.to < op.from ? lossColor : (money ? moneyGainColor :
                    reputationGainColor);
                if (template != null && target != null)
                {
                    TextMeshProUGUI clone = Instantiate(template, noticeParent != null ?
                        noticeParent : template.transform.parent);
                    spawned.Add(clone.gameObject);
                    // Animators on the copy are switched off so they cannot override the colour,
                    // scale and alpha set here.
                    foreach (Animator animator in clone.GetComponentsInChildren<Animator>(true))
                        animator.enabled = false;
                    foreach (UnityEngine.UI.Graphic graphic in clone.GetComponentsInChildren
                        <UnityEngine.UI.Graphic>(true)) { graphic.color = color; graphic.raycastTarget = false; }
                    clone.enableVertexGradient = false;
                    // Gains get an explicit plus and losses already carry their minus: 100→150
                    // shows +50 and 150→120 shows -30.
                    clone.text = (op.to > op.from ? "+" : "") + (op.to - op.from).ToString("0.##",
                        CultureInfo.InvariantCulture);
                    RectTransform rect = clone.rectTransform;
                    Vector3 originalScale = rect.localScale;
                    CanvasGroup group = clone.GetComponent<CanvasGroup>();
                    if (group == null) group = clone.gameObject.AddComponent<CanvasGroup>();
                    group.blocksRaycasts = false;
                    group.interactable = false;
                    Vector3 counterCenter = target.rectTransform.TransformPoint(
                        target.rectTransform.rect.center);
                    // The notice starts spawnHeight units above the counter centre in the
                    // counter's local space, converted to world space so canvas scaling is
                    // honoured.
                    Vector3 origin = counterCenter + target.rectTransform.TransformVector(
                        Vector3.up * spawnHeight);
                    rect.position = origin; clone.gameObject.SetActive(true);
                    for (float t = 0f; t < 0.12f; t += Time.unscaledDeltaTime)
                    { group.alpha = t / 0.12f;
                      rect.localScale = originalScale * Mathf.Lerp(0.85f, 1f, t / 0.12f); yield return null; }
                    group.alpha = 1f; rect.localScale = originalScale;
                    yield return new WaitForSecondsRealtime(Mathf.Max(0f, holdSeconds));
                    for (float t = 0f; t < flySeconds; t += Time.unscaledDeltaTime)
                    { float k = Mathf.SmoothStep(0f, 1f, t / Mathf.Max(0.001f, flySeconds));
                      // The target point is recomputed each frame, so the notice still lands on
                      // the counter if the counter moves.
                      counterCenter = target.rectTransform.TransformPoint(target.rectTransform.rect.center);
                      rect.position = Vector3.Lerp(origin, counterCenter, k);
                      rect.localScale = originalScale * Mathf.Lerp(1f, 0.4f, k);
                      group.alpha = 1f - k; yield return null; }
                    spawned.Remove(clone.gameObject); Destroy(clone.gameObject);
                }
                // Without a template or counter the notice is skipped, but the step is still
                // counted. Intermediate values are rounded to whole numbers and the exact end
                // value is written last, so 100→150.5 ticks in integers and ends at 150.5.
                for (float t = 0f; t < countSeconds; t += Time.unscaledDeltaTime)
                { SetValue(target, Mathf.Round(Mathf.Lerp(op.from, op.to, t / Mathf.Max(0.001f, countSeconds))));
                  yield return null; }
                SetValue(target, op.to);
            }
            if (money) moneyRunning = false; else reputationRunning = false;
        }

        private void OnDisable()
        {
            if (manager != null) { manager.OnBalanceChanged -= MoneyChanged; manager.OnReputationChanged -= ReputationChanged; }
            StopAllCoroutines();
            // Destroys notices still in flight and drops queued steps. Changes made while disabled
            // are not animated, because OnEnable starts again from the manager's current values.
            foreach (GameObject clone in spawned) if (clone != null) Destroy(clone);
            spawned.Clear(); moneyQueue.Clear(); reputationQueue.Clear();
            moneyRunning = reputationRunning = false; manager = null;
        }
    }
}
