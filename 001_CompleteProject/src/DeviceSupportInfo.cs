/*
 * Picks a graphics resolution name and a layout name for the running device from candidates
 * registered beforehand, and exposes them as static prefixes. Callers register candidates with
 * AddResolution and AddLayout, then call Check, which runs checkResolution and then checkLayout.
 * The results go to static fields, so GraphicPrefix and LayoutPrefix report the latest Check of
 * any instance. The orientation field decides which screen side counts as height and which way the
 * aspect ratio is taken.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Garravel;

/// <summary>
/// It used for as a information center for supporting graphic and layout. 
/// This will calculate appropriate resolution and layout for the game.
/// </summary>
public class DeviceSupportInfo : MonoBehaviour
{
    private struct ResolutionInfo
    {
        public int width, height, minTextureSize, minSystemMemorySize;

        public ResolutionInfo(int width, int height, int minTextureSize, int minSystemMemorySize)
        {
            this.width = width;
            this.height = height;
            this.minTextureSize = minTextureSize;
            this.minSystemMemorySize = minSystemMemorySize;
        }
    }

    private static string _graphicPrefix, _layoutPrefix;
	public const int LANDSCAPE = 0, PORTRAIT = 1;
	public int orientation;

    Dictionary<string, ResolutionInfo> _resolutions = new Dictionary<string, ResolutionInfo>();
    Dictionary<string, float> _layouts = new Dictionary<string, float>();
    float _highestResolutionHeight;
    /// <summary>
    /// This is static, unlike the height it tracks, so a new instance's first AddResolution always
    /// replaces it, because that instance's own height starts at 0.
    /// </summary>
    static string _highestResolutionPrefix = string.Empty;

    public void Check()
    {
        checkResolution();
        checkLayout();
    }

    public void AddResolution(int width, int height, string resolutionName, int minTextureSize, int minSystemMemorySize)
    {
        if (width == 0 || height == 0 || resolutionName == null)
        {
            throw new UnityException("Wrong resoultion data");
        }

        _resolutions.Add(resolutionName, new ResolutionInfo(width, height, minTextureSize, minSystemMemorySize));

		if (_highestResolutionHeight < height)
        {
            _highestResolutionHeight = height;
            _highestResolutionPrefix = resolutionName;
        }
    }

    public void AddLayout(float ratio, string layoutName)
    {
        if (ratio == 0 || layoutName == null)
        {
            throw new UnityException("Wrong layout data");
        }

        _layouts.Add(layoutName, ratio);
    }

    void checkLayout()
    {
        float min = float.MaxValue;
        float diff = 0;
        float currentRatio = 0;
		if (orientation == LANDSCAPE) {
			currentRatio = (float)Screen.width / (float)Screen.height;
		} else {
			currentRatio = (float)Screen.height / (float)Screen.width;
		}

        // The nearest ratio wins, and a tie keeps the one met first. For example, 1920x1080 in
        // landscape gives 1.778, so a 1.78 layout (diff 0.002) beats 1.5 (diff 0.278). With no
        // layouts, the previous prefix stays.
        foreach (KeyValuePair<string, float> item in _layouts)
        {
            diff = Mathf.Abs(currentRatio - item.Value);
            if (diff < min)
            {
                min = diff;
                _layoutPrefix = item.Key;
            }
        }
    }

    void checkResolution()
    {
        _graphicPrefix = _highestResolutionPrefix;

		float currentHeight = orientation == LANDSCAPE ? Screen.height : Screen.width;
        int maxTextureSize = SystemInfo.maxTextureSize;
        int systemMemSize = SystemInfo.systemMemorySize;

        bool firstTime = true;
        float previousHeight = 0;

        foreach (KeyValuePair<string, ResolutionInfo> item in _resolutions)
        {
            float itemHeight = item.Value.height;
            int requiredTextureSize = item.Value.minTextureSize;
            int requiredSystemMemSize = item.Value.minSystemMemorySize;

			// Until one candidate passes, firstTime admits it even if it is taller than the
			// screen. Later candidates must fit the screen and be no lower than the last accepted
			// one, and the texture and memory minimums always apply. So enumeration order matters:
			// on a 720-high screen, 480 then 1080 picks 480, but 1080 then 480 keeps 1080. If none
			// pass, the highest registered name stays.
			bool isResolutionFit = (currentHeight >= itemHeight || firstTime)
                                            && (previousHeight <= itemHeight && maxTextureSize >= requiredTextureSize)
                                            && systemMemSize >= requiredSystemMemSize;

            if (isResolutionFit)
            {
                firstTime = false;
                previousHeight = itemHeight;
                _graphicPrefix = item.Key;
            }
        }
    }

	public static string GraphicPrefix
	{
		get
		{
			if (string.IsNullOrEmpty(_graphicPrefix))
			{
				return _highestResolutionPrefix;
			}
			else
			{
				return _graphicPrefix;
			}
		}

		set
		{
			value = value.Replace("-", string.Empty);
			_graphicPrefix = value.ToLower();
		}
	}

	public static string LayoutPrefix
	{
		get
		{
			if (string.IsNullOrEmpty(_layoutPrefix))
			{
				return string.Empty;
			}
			else 
			{
				return _layoutPrefix;
			}
		}
	}
}
