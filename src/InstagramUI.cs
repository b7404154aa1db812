/*
 * Shows one card per PNG screenshot in Application.persistentDataPath inside a scroll view, newest
 * first. UpdateView runs in Awake and on each re-enable after a disable. It compares the file
 * count with the content's child count minus one and rebuilds only on a mismatch. A rebuild
 * destroys the old cards and their textures, then loads each file into a texture, instantiates the
 * prefab, fills localized title and tags, and shortly enables ScrollRectSnap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine.UI;

public class InstagramUI : MonoBehaviour
{
	public RectTransform instagramPrefab;
    public ScrollRect scrollRect;

	private string _screenshotsPath;

	private int _filesCount;
	/// <summary>
	/// Awake and the first OnEnable both run on activation, so this flag is set on the first
	/// disable and only later enables refresh the view.
	/// </summary>
	private bool _isStarted;

	void Awake()
	{
        _screenshotsPath = Application.persistentDataPath + "/";

		UpdateView();
	}

	protected void OnEnable()
	{
		if (_isStarted)
		{
			UpdateView();
		}
	}

	protected void OnDisable()
	{
		_isStarted = true;
	}


	void UpdateView()
	{
        _filesCount = Directory.GetFiles(_screenshotsPath, "*.png").Length;

        // Child 0 of the content is not a card. Example: 3 PNGs and 4 children match, so nothing
        // reloads; 0 PNGs and 4 children only deletes.
        if (_filesCount == 0 && scrollRect.content.childCount > 1)
        {
            DeleteInstantiatedPhotoes();
        }
        else if (_filesCount != scrollRect.content.childCount - 1)
        {
            DeleteInstantiatedPhotoes();
            LoadInstagramScreenshots();
        }
	}

    void DeleteInstantiatedPhotoes()
    {
        // Starts at 1 to keep child 0. Destroy is deferred to the end of the frame, so childCount
        // stays the same during the loop. The runtime textures are destroyed explicitly as well as
        // the cards.
        for (var i = 1; i < scrollRect.content.childCount; i++)
        {
            Destroy(scrollRect.content.GetChild(i).GetComponent<ScreenshotProperties>().image.texture);
            Destroy(scrollRect.content.GetChild(i).gameObject);
        }
    }

	void LoadInstagramScreenshots()
	{
        if (!Directory.Exists(_screenshotsPath))
        {
            return;
        }

		// Newest file first, by file creation time.
		List<string> screens = new List<string>(Directory.GetFiles(_screenshotsPath, "*.png").OrderByDescending(p => new FileInfo(p).CreationTime));

        if (screens == null || screens.Count() == 0)
        {
            return;
        }

		for (int i = 0, length = screens.Count(); i < length; i++)
		{
            if (!System.IO.File.Exists(screens[i]))
            {
                continue;
            }

            Texture2D tex = null;

            byte[] fileData = System.IO.File.ReadAllBytes(screens[i]);
            
            tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
            // LoadImage resizes the 2x2 texture to the PNG's own dimensions.
            tex.LoadImage(fileData); 

            RectTransform instagram_ui = Instantiate(instagramPrefab, Vector3.zero, Quaternion.identity);
            var screenshot = instagram_ui.GetComponent<ScreenshotProperties>();

            string screenName = Path.GetFileNameWithoutExtension(screens[i]);

            if (screenName.Contains("level"))
            {
                // The text after the first underscore is appended to the title, e.g. "level_5"
                // gives the finished title followed by "5".
                string[] levelName = screenName.Split('_');

                screenshot.screenshotName.text = LocalizationManager.Instance.LocalizedText("istashot_finished_name").ToUpper() + levelName[1];
                screenshot.screenshotDescription.text = LocalizationManager.Instance.LocalizedText("istashot_finished_tags");
            }
            else
            {
                // Other files use their own name as the key prefix, e.g. "intro" looks up
                // "intro_name" and "intro_tags".
                screenshot.screenshotName.text = LocalizationManager.Instance.LocalizedText(screenName + "_name").ToUpper();
                screenshot.screenshotDescription.text = LocalizationManager.Instance.LocalizedText(screenName + "_tags");
            }


            RawImage screenshotImage = screenshot.image;

			instagram_ui.SetParent(scrollRect.content);
			// Reset because reparenting keeps world scale, which can leave a local scale other
			// than one.
			instagram_ui.localScale = Vector3.one;

			screenshotImage.texture = tex;
		}

		// Snapping is enabled by name 0.01 seconds later, and only when at least one file was
		// found.
		Invoke("EnableScrollRect", 0.01f);
	}

	void EnableScrollRect()
	{
		scrollRect.GetComponent<ScrollRectSnap>().enabled = true;
	}
}
