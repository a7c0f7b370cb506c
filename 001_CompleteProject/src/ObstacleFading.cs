/*
 * Obstacle that reacts to its first collision with any contact point. It shakes for
 * GameConst.OBSTACLE_FADING_TIME, then bursts its particles, plays its sound, and hides its image
 * and collider. The startFading flag ignores later hits, and Stop kills the shake tween.
 */
using UnityEngine;
using DG.Tweening;
using Garravel;

public class ObstacleFading : MonoBehaviour, IObstacle {

	UnityEngine.UI.Image obstacleView;
	BoxCollider2D colliderBox;

	bool startFading;

	Transform target;

	public ParticleSystem[] particles;

	public SoundType sound;

	void Awake() {
		obstacleView = gameObject.GetComponent<UnityEngine.UI.Image>();
		colliderBox = gameObject.GetComponent<BoxCollider2D>();
		target = gameObject.transform;
	}

	void OnCollisionEnter2D(Collision2D collision) {
		if (startFading) {
			return;
		}
		foreach (var col in collision.contacts) {
			StartFade();
			break;
		}
	}

	void StartFade() {
		startFading = true;
		target.DOShakePosition(GameConst.OBSTACLE_FADING_TIME, 1.5f, 10, 90.0f, false, true)
			.OnComplete(ShowParticles);
	}

	void ShowParticles() {
		for (int i = 0; i < particles.Length; i++) {
			particles[i].startLifetime = 0.5f;
			// Random.Range over ints excludes the top value, so each burst allows from 150 to 299
			// particles.
			particles[i].maxParticles = Random.Range(150, 300);
			particles[i].Play();
		}
		SoundManager.instance.PlaySound(sound);
		obstacleView.enabled = false;
		colliderBox.enabled = false;
	}

    public void Stop() {
        target.DOKill();
    }
}
