using UnityEngine;
using System.Collections;

public class ObjectShaker : MonoBehaviour {

    public ObjectShaker() { }

    /// <summary>
    /// Shakes the Given Object.
    /// </summary>
    /// <param name="objToShake">Transform of Object To Be Shaked</param>
    /// <param name="until">Boolean condition function that terminates shaking. Executes while returns true.</param>
    /// <param name="amount">Amount of shake.</param>
    /// <param name="interval">Interval Between Shakes.</param>
    /// <param name="postShakeAction">Action To Be Performed After Shake.</param>
    public void Shake(Transform objToShake, System.Func<bool> until, float amount, int interval, System.Action postShakeAction)
    {
        StartCoroutine(ShakeCoroutine(objToShake, until, amount, interval, postShakeAction));
    }

    private IEnumerator ShakeCoroutine(Transform objToShake, System.Func<bool> until, float amount, int interval, System.Action postShakeAction)
    {
        // The start position is captured once. Each shake offsets from it rather than
        // accumulating, and it is restored at the end.
        Vector3 originalPos = objToShake.position;
        // until is checked before the first shake. If it is already false, nothing moves but
        // postShakeAction still runs.
        while (until())
        {
            // insideUnitSphere offsets all three axes, each by at most amount.
            Vector3 newPos = originalPos + Random.insideUnitSphere * amount;
            objToShake.position = newPos;
            // interval counts fixed steps. Interval 3 with a 0.02 s step holds each offset for
            // about 0.06 s.
            for (int counter = 0; counter < interval; counter++)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        objToShake.position = originalPos;
        if (postShakeAction != null)
        {
            postShakeAction();
        }
    }

}
