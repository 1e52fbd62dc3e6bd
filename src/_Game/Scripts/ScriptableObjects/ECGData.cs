/*
 * Singleton asset holding ECG waveform samples, each tagged with a minimum BPM. GetWavePoints
 * returns the stored points as they are when no variance is defined. Otherwise it copies them and,
 * for each variance entry, shifts the listed points' x by one shared random offset and jitters
 * each listed peak's y separately, so repeated waves differ slightly.
 */
using LazyMagic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "ECG Samples Data", menuName = "Scriptable Object Singleton/ECG Samples")]
public class ECGData : SingletonSO<ECGData> {
    [System.Serializable]
    public struct WaveInfo {
        public float minBPM;
        public Vector3[] wavePts;

        public Vector3[] GetWavePoints() {
            if (variance == null || variance.Length == 0) {
                return wavePts;
            }

            // Working on a copy means the random jitter never alters the serialized sample points.
            var res = wavePts.ToArray();

            foreach (var wv in variance) {
                var xv = Random.Range(-wv.errorX, wv.errorX);

                foreach (var XIndex in wv.pts) {
                    res[XIndex].x += xv;
                }

                foreach (var YIndex in wv.ptPeaks) {
                    res[YIndex].y += Random.Range(-wv.errorY, wv.errorY);
                }
            }

            return res;
        }

        public WavePointVariance[] variance;
        [System.Serializable]
        public struct WavePointVariance {
            public int[] pts;
            public int[] ptPeaks;
            public float errorX;
            public float errorY;
        }

        
    }
    public SerializableList<WaveInfo> Database = new SerializableList<WaveInfo>();
}
