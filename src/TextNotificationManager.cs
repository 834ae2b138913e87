/*
 * Queues text notifications and shows them one at a time through a single coroutine. Add enqueues
 * a text and starts Show when none is running, and Show displays each item for showTime seconds
 * until the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Scripts.Utilities;
using UnityEngine.UI;

/// <summary>
/// Shows short text notifications (e.g. an unlocked achievement) one after another.
/// </summary>
public class TextNotificationManager : Singleton<TextNotificationManager>
{
    [SerializeField]
    private GameObject notification;
    [SerializeField]
    private Text notificationText;
    [SerializeField]
    private GameObject notificationIcon;
    [SerializeField]
    private float showTime = 2f;

    private readonly Queue<KeyValuePair<string, bool>> queue = new Queue<KeyValuePair<string, bool>>();
    private Coroutine showCoroutine;

    private void OnDisable()
    {
        // Deactivating the GameObject stops its coroutines, so the handle is cleared to let a
        // later Add start Show again.
        showCoroutine = null;
    }

    /// <summary>
    /// Queues a text; showIcon also shows the notification's icon (the achievement cup).
    /// </summary>
    public void Add(string text, bool showIcon)
    {
        queue.Enqueue(new KeyValuePair<string, bool>(text, showIcon));
        // While the object is inactive the text just stays queued, and a later Add made while
        // active shows it with the rest.
        if (showCoroutine == null && gameObject.activeInHierarchy)
        {
            showCoroutine = StartCoroutine(Show());
        }
    }

    private IEnumerator Show()
    {
        while (queue.Count > 0)
        {
            var item = queue.Dequeue();
            notificationText.text = item.Key;
            notificationIcon.SetActive(item.Value);
            notification.SetActive(true);
            yield return new WaitForSeconds(showTime);
            notification.SetActive(false);
        }
        showCoroutine = null;
    }
}
