using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class SelfGame : MonoBehaviour
{
    PlayerBottleManager pbm;
    Rigidbody rb;

    GameController gamePlay;     // ссылка на ~~~геймплей
    System.IDisposable gamePlaySubscription;

    public int lastActionIndex = 0;

    public float timeout;

    public List<float> lastActionDelay = new List<float>();

    void Awake()
    {
        pbm = GetComponent<PlayerBottleManager>();      // кэшируем ссылку на скрипт управления бутылкой
        rb = GetComponent<Rigidbody>();                 // кэшируем ссылку на rb бутылки
    }

    private void OnGamePlayChange(GameController.StateChange state)
    {
        Debug.LogWarning(state.newState);
    }

    void Start()
    {
        StartCoroutine(Fix());
    }

    // ждём ссылку на ~~~геймплей, затем повторяем записанные действия Punch или записываем новые
    private IEnumerator Fix()
    {
        yield return new WaitUntil(() => GameController.Instance != null);     // получаем ссылку на ~~~геймплей

        gamePlay = GameController.Instance;     // кэшируем ссылку на ~~~геймплей
        gamePlaySubscription = this.gamePlay.StateChangeAsObservable().Subscribe(OnGamePlayChange);

        // Replays the recorded delays in order first; once they run out, it switches to recording
        // new ones and stays in that mode, because each new delay raises Count and lastActionIndex
        // together.
        while (true)
        {
            if (lastActionIndex < lastActionDelay.Count)
            {
                // Each delay is measured from the end of the previous loop pass, not from the
                // start of the run.
                yield return new WaitForSeconds(lastActionDelay[lastActionIndex]);
                lastActionIndex++;
                pbm.Punch();
            }
            else
            {
                // This runs once per frame, so timeout counts the seconds since the last punch
                // while recording.
                timeout += Time.deltaTime;
                // A squared speed under 1 means a speed under 1 unit per second, so nothing is
                // recorded while the bottle is still moving.
                if (rb.velocity.sqrMagnitude < 1f)      // если бутылка почти остановилась, делаем Punch и запоминаем задержку
                {
                    
                    pbm.Punch();
                    // The delay is stored before timeout is reset, so the replay branch waits the
                    // same time before punching.
                    lastActionDelay.Add(timeout);
                    timeout = 0f;
                    lastActionIndex++;
                }
            }

            yield return new WaitForEndOfFrame();       // ждём конца кадра
        }
    }

    void OnDestroy()
    {
        // The controller outlives the bottle, so its subscription is released here.
        gamePlaySubscription?.Dispose();
    }
}
