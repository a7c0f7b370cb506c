/*
 * Connects every border element to the game: a dot reaching any border loses its particle and ends
 * the game, and the handlers are unsubscribed on destroy.
 */
using UnityEngine;

public class OutsideBordersController : MonoBehaviour {

    public OutsideBorderElement[] elements;

    public GameManager gameManager;

    void Start() {
        for (int i = 0; i < elements.Length; i++) {
            elements[i].collision+=OnCollisionHandler;
        }
    }

    void OnCollisionHandler(DotController dot) {
        dot.LoseParticle();
        gameManager.EndGame(false, true);
    }

    void Clean() {
        for (int i = 0; i < elements.Length; i++) {
            elements[i].collision -= OnCollisionHandler;
        }
    }

    void OnDestroy() {
        Clean();
    }

}
