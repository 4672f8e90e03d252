/*
 * Wraps a UnityWebRequest download with a stall timeout and disposal tracking, while Download
 * links a queued coroutine to the request it receives later. A Download starts waiting with no
 * request; SetWWW attaches one, and from then on its state properties forward to ExtendedWWW.
 * WaitForDownload ends when the request is done or disposed, or when progress stays unchanged for
 * ten seconds of frame time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class Download
{
    private string id;
    private IEnumerator coroutine;
    private ExtendedWWW www;
    private bool waiting;

    public Download(string id, IEnumerator coroutine)
    {
        this.id = id;
        this.coroutine = coroutine;
        this.www = null;
        this.waiting = true;
    }

    public string Id => id;

    /// <summary>
    /// Becomes false only through SetWWW, which happens when the coroutine first runs.
    /// </summary>
    public bool isWaiting => (www == null && waiting);

    public float progress
    {
        get
        {
            if (www != null)
            {
                return www.progress;
            }
            return 0f;
        }
    }

    /// <summary>
    /// With no request yet, isDone, hasFailed and isDisposed are all false, so a waiting download
    /// counts as unfinished.
    /// </summary>
    public bool isDone => (www != null && www.isDone);

    public bool hasFailed => (www != null && !string.IsNullOrEmpty(www.error));

    public bool isDisposed => (www != null && www.isDisposed);

    public string Error
    {
        get
        {
            if (www != null)
            {
                return www.error;
            }
            return "";
        }
    }

    public void SetWWW(ExtendedWWW www)
    {
        if (www == null)
        {
            Debug.LogError("Can't assign a null www");
            return;
        }

        this.www = www;
        this.waiting = false;
    }

    public IEnumerator GetCoroutine()
    {
        return coroutine;
    }

    public byte[] GetBytes()
    {
        return www.bytes;
    }

    public string GetText()
    {
        if (string.IsNullOrEmpty(www.error))
        {
            return www.text;
        }
        return null;
    }

    /// <summary>
    /// Waiting or running downloads are left alone and false is returned.
    /// </summary>
    public bool tryDispose()
    {
        if (isDone || hasFailed)
        {
            www.Dispose();
            return true;
        }
        return false;
    }

    public void Cancel()
    {
        if (www != null)
        {
            www.Dispose();
        }
    }
}

public class ExtendedWWW
{
    private UnityWebRequest webRequest;
    private bool disposed;
    private const float timeoutSeconds = 10f;

    private string _error;

    /// <summary>
    /// The request is sent here, so the download starts as soon as the object is created.
    /// </summary>
    public ExtendedWWW(string url)
    {
        webRequest = new UnityWebRequest(url);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        webRequest.SendWebRequest();
        disposed = false;
        error = "";
    }

    /// <summary>
    /// Joins the request's error and the local error such as "Timeout" with a newline; after
    /// disposal only the local error remains.
    /// </summary>
    public string error
    {
        get
        {
            string error = "";

            if (!disposed && !string.IsNullOrEmpty(webRequest.error))
            {
                error += this.webRequest.error;
            }

            if (!string.IsNullOrEmpty(_error))
            {
                if (!string.IsNullOrEmpty(error))
                {
                    error += '\n';
                }

                error += _error;
            }

            return error;
        }
        private set
        {
            _error = value;
        }
    }

    /// <summary>
    /// The timer only grows while progress is unchanged and resets on any change; with 60 frames
    /// per second and a stalled request, "Timeout" is set after about 600 frames.
    /// </summary>
    public IEnumerator WaitForDownload()
    {
        float previousProgress = -1f;
        float time = 0f;

        while (!disposed && !isDone)
        {
            if (progress == previousProgress)
            {
                if (time >= timeoutSeconds)
                {
                    error = "Timeout";
                    break;
                }

                time += Time.deltaTime;
            }
            else
            {
                time = 0f;
                previousProgress = progress;
            }
            yield return null;
        }
    }

    public DownloadHandler downloadHandler
    {
        get
        {
            return webRequest.downloadHandler;
        }
        set
        {
            webRequest.downloadHandler = value;
        }
    }

    public bool isDone => webRequest.isDone;

    public float progress => webRequest.downloadProgress;

    public bool isDisposed => disposed;

    /// <summary>
    /// Reads the download handler, which the request releases when Dispose is called.
    /// </summary>
    public string text => webRequest.downloadHandler.text;

    public byte[] bytes => webRequest.downloadHandler.data;
    
    public string url => webRequest.url;

    public void Dispose()
    {
        webRequest.Dispose();
        disposed = true;
    }
}
