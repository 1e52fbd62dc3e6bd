/*
 * Maps screen resolutions to orthographic camera sizes. A "WxH" string becomes ResolutionData: its
 * ratio is reduced by the GCD and, when approximately equal to a supported ratio, labelled with
 * that ratio. AcquireOrthoCameraValue parses such a ratio label and finds an approximately equal
 * key in AspectRatioToOrthoPair. It falls back to the 16:9 entry, then to the constant 0.72.
 * CreateResolutionData reads the singleton Instance, so the asset must be loaded before it is
 * called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LazyMagic.LazyMath;
using UnityEngine;

[CreateAssetMenu(menuName = "Singleton Scriptable Object/Aspect Ratio Database")]
public class AspectRatioOrthoSizeScript : SingletonSO<AspectRatioOrthoSizeScript>
{
    [Serializable]
    public struct ResolutionData
    {
        [SerializeField] public string resolution;
        [SerializeField] public int width;
        [SerializeField] public int height;
        [SerializeField] public string aspectratio;

		private bool m_ShowData => SingletonSO<AspectRatioOrthoSizeScript>.Instance.m_Debug;

		/// <summary>
		/// Strips spaces and splits on lowercase 'x' only. Anything that does not parse as two
		/// integers becomes the 1920x1080 default.
		/// </summary>
		public static ResolutionData CreateResolutionData(string resolution)
        {
            resolution = resolution.Replace(" ", string.Empty);
            var data = resolution.Split('x');
            if (data != null && data.Length == 2)
            {
                if(int.TryParse(data[0], out int width) && int.TryParse(data[1], out int height))
                {
                    // Example: 1366x768 has GCD 2, giving 683:384. That floors to 177 like 16:9,
                    // so it is labelled "16:9" if 16:9 is listed as supported.
                    var gcd = QuickMathfs.GCD(width, height);

                    AspectRatio ratio = new AspectRatio()
                    {
                        w = width / gcd,
                        h = height / gcd
                    };

                    return new ResolutionData()
                    {
                        resolution = resolution,
                        width = width,
                        height = height,
                        aspectratio = !SingletonSO<AspectRatioOrthoSizeScript>.Instance.SupportedAspectRatio.Any(r => r.Approximately(ratio)) ? $"{width / gcd}:{height / gcd}" : SingletonSO<AspectRatioOrthoSizeScript>.Instance.SupportedAspectRatio.Where(r => r.Approximately(ratio)).FirstOrDefault().ToString()
                    };
                }
            }
            return Default();
        }

        public static ResolutionData Default() => new ResolutionData()
        {
            resolution = "1920x1080",
            width = 1920,
            height = 1080,
            aspectratio = DEFAULT_ASPECT_RATIO
        };

        /// <summary>
        /// Each string is parsed on its own, so a bad entry becomes a default 1920x1080 item
        /// instead of being dropped.
        /// </summary>
        public static ResolutionData[] CreateResolutionDataFromList(string[] resolutions)
        {
            List<ResolutionData> result = new List<ResolutionData>();
            foreach(var item in resolutions)
            {
                result.Add(CreateResolutionData(item));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Equality looks only at the lowercased resolution text; width, height and ratio are not
        /// compared.
        /// </summary>
        public static bool operator ==(ResolutionData lh, ResolutionData rh) => (lh.resolution.ToLower() ?? "") == (rh.resolution.ToLower() ?? "");
        public static bool operator !=(ResolutionData lh, ResolutionData rh) => (lh.resolution.ToLower() ?? "") != (rh.resolution.ToLower() ?? "");
    }

    private bool m_Debug = false;
    [SerializeField] private ResolutionData[] ResolutionList = new ResolutionData[0];
    [SerializeField] private AspectRatio[] SupportedAspectRatio = new AspectRatio[0];
    /// <summary>
    /// Keys are matched through Approximately, not through dictionary equality, so a key such as
    /// 32:18 also serves 16:9.
    /// </summary>
    [SerializeField] private SerializableDictionary<AspectRatio, float> AspectRatioToOrthoPair = new SerializableDictionary<AspectRatio, float>();
    
    private const float DEFAULT_ORTHO_SIZE = 0.72f;
    private const string DEFAULT_ASPECT_RATIO = "16:9";
    public IEnumerable<ResolutionData> GetResolutionList() => ResolutionList;

    public float AcquireOrthoCameraValue(ResolutionData resolution) => AcquireOrthoCameraValue(resolution.aspectratio);
    public float AcquireOrthoCameraValue(int ratioW, int ratioH) => AcquireOrthoCameraValue($"{ratioW}:{ratioH}");
    public float AcquireOrthoCameraValue(string aspectratio)
    {
        // With no approximate match, FirstOrDefault yields a 0:0 ratio, and the TryGetValue below
        // then finds nothing.
        var aspectRatio = AspectRatioToOrthoPair.Keys
            .Where(ar => ar.Approximately(AspectRatio.CreateFromString(aspectratio)))
            .FirstOrDefault();

        if (AspectRatioToOrthoPair.TryGetValue(aspectRatio, out float result))
        {
            return result;
        }

        // Ends the fallback: a missing 16:9 entry returns the constant instead of recursing again.
        // Recursion is therefore at most one level deep.
        if (aspectratio == DEFAULT_ASPECT_RATIO)
        {
            return DEFAULT_ORTHO_SIZE;
        }

        // Example: "5:4" with no 5:4 key looks up the 16:9 entry, and uses 0.72 only if that is
        // missing too.
        return AcquireOrthoCameraValue(DEFAULT_ASPECT_RATIO);
    }

    [Serializable]
    public class RatioOrthoSizePair
    {
        public string id;
        public float width;
        public float height;
        public float orthoSize;

        /// <summary>
        /// Builds a fresh 16 by 9 pair on every read, so changing one never affects another.
        /// </summary>
        public static RatioOrthoSizePair DEFAULT => new RatioOrthoSizePair()
        {
            id = "default",
            width = 16,
            height = 9,
            orthoSize = DEFAULT_ORTHO_SIZE
        };
    }

    [Serializable]
    public struct AspectRatio
    {
        public int w, h;

        /// <summary>
        /// Any text other than two integers around ':' yields 16:9. An unparsable ratio therefore
        /// resolves to the 16:9 size.
        /// </summary>
        public static AspectRatio CreateFromString(string str)
        {
            var s = str.Split(':');
            if (s != null && s.Length == 2)
            {
                if (int.TryParse(s[0], out int width) && int.TryParse(s[1], out int height))
                {
                    return new AspectRatio()
                    {
                        w = width, 
                        h = height
                    };
                }
            }
            return Default();
        }

        public override string ToString()
        {
            return $"{w}:{h}";
        }
        public static AspectRatio Default() => new AspectRatio() { w = 16, h = 9 };

        /// <summary>
        /// Exact field comparison: 32:18 is not Equal to 16:9, though it is Approximately equal.
        /// </summary>
        public bool Equals(AspectRatio other) => w == other.w && h == other.h;
        /// <summary>
        /// Compares ratios truncated to two decimals, floor(100 × w / h). For example, 16:9 gives
        /// 177, 683:384 gives 177 and 16:10 gives 160.
        /// </summary>
        public bool Approximately(AspectRatio other) => Math.Floor(100d * ((double)w / h)) == Math.Floor(100d * ((double)other.w / other.h));
    }
}
