/*
 * Keeps the cloud overlay in step with the book. When a flip starts, the center text is cleared
 * and the clouds are hidden; when it finishes, the section title is shown and the clouds reappear
 * for non-negative spread indexes. Start subscribes to both book events and applies the current
 * state, and OnDestroy unsubscribes.
 */
using System;
using UnityEngine;
using Action = System.Action;

internal class CloudTextInitializer : MonoBehaviour
{
    private BookMesh book;
    
    private void RefreshCloudText(EBookSection eBookSection, int spreadIndex = 0)
    {
        var title = BookSectionManager.GetTitle(eBookSection);
        CloudController.Instance.SetCenterTextThroughHiding(title);
        CloudController.Instance.ShowHideClouds(spreadIndex >= 0);
    }

    private void Start()
    {
        book = FindObjectOfType<BookMesh>();
        // Without a book nothing is subscribed, and OnDestroy then skips unsubscribing.
        if(book == null)
            return;
        
        this.book.OnFlippingFinish += RefreshCloudText;
        this.book.OnStartFlipping += StartFlipping;

        if(book.IsFinished())
            RefreshCloudText(book.Section);
        else
            StartFlipping(0);
    }

    private void OnDestroy () {
        if(book == null)
            return;
        
        this.book.OnFlippingFinish -= RefreshCloudText;
        this.book.OnStartFlipping -= StartFlipping;
    }

    private void StartFlipping(int obj)
    {
        CloudController.Instance.SetCenterTextThroughHiding(new Text(string.Empty));
        CloudController.Instance.ShowHideClouds(false);
    }
}
