using System;
using System.Collections;
using Firebase.Database;
using UnityEngine;

namespace Scripts.Data
{
    /// <summary>
    /// Checks a promo code against the realtime database ("Promo/&lt;code&gt;" holds the coins it gives)
    /// and pays it once; used codes are kept in PlayerDataU2.promocodes.
    /// </summary>
    public class Promo : MonoBehaviour
    {
        private const int codeLength = 10;

        private GameManager gameManager;
        private GuiManager guiManager;
        private Coroutine waitResult;

        private void Awake()
        {
            gameManager = FindObjectOfType<GameManager>();
            guiManager = FindObjectOfType<GuiManager>();
        }

        public void CheckPromoCode(string code)
        {
            if (string.IsNullOrEmpty(code) || code.Length != codeLength)
            {
                guiManager.PromoCallback(PromoResult.Nothing);
                return;
            }

            WaitResultExit();
            waitResult = StartCoroutine(WaitResult(code));
        }

        /// <summary>
        /// The pop-up was closed before the answer came: the answer is dropped.
        /// </summary>
        public void WaitResultExit()
        {
            if (waitResult != null)
            {
                StopCoroutine(waitResult);
                waitResult = null;
            }
        }

        private IEnumerator WaitResult(string code)
        {
            var task = FirebaseDatabase.DefaultInstance.GetReference("Promo/" + code).GetValueAsync();
            yield return new WaitUntil(() => task.IsCompleted);
            waitResult = null;

            // The answer always comes after the check has started, so the caller's loading sign goes off.
            if (gameManager.playerDataU2.promocodes.Contains(code))
            {
                guiManager.PromoCallback(PromoResult.AlreadyUse);
                yield break;
            }

            int coins = 0;
            if (!task.IsFaulted && !task.IsCanceled && task.Result != null && task.Result.Value != null)
            {
                try
                {
                    coins = Convert.ToInt32(task.Result.Value);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Promo code value is not a number: " + e.Message);
                }
            }

            if (coins <= 0)
            {
                guiManager.PromoCallback(PromoResult.Nothing);
                yield break;
            }

            gameManager.playerDataU2.promocodes.Add(code);
            gameManager.SetMoney(coins);
            gameManager.SavePlayerData();
            guiManager.PromoCallback(PromoResult.Succes);
        }
    }
}
