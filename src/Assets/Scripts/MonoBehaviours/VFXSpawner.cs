/*
 * Spawns instances of a particle prefab aimed at a target point, once in Burst mode or repeatedly
 * in Periodic mode. Static instances appear at the target and are destroyed after lifeTime. Moving
 * instances start at this spawner, tween to the target over lifeTime with DOTween eased by
 * moveCurve, and are destroyed once their ParticleSystem stops playing. Periodic spawns and
 * destroy waits run as coroutines on this component.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.MonoBehaviours
{
    public class VFXSpawner : MonoBehaviour
    {
        [SerializeField] GameObject particlesPrefab;
        [SerializeField] SpawnType spawnType;
        [SerializeField] float lifeTime = 1;
        [SerializeField] MovementType movementType;
        [SerializeField] AnimationCurve moveCurve;
        [SerializeField] float periodicDelay = 1;
        [SerializeField] int periodicAmount = 2;

        enum SpawnType
        {
            Burst,
            Periodic
        }

        enum MovementType
        {
            Static,
            Movement
        }

        public void SpawnVFX(Vector3 spawnTarget)
        {
            // Without a prefab nothing is spawned in either mode.
            if (particlesPrefab == null)
                return;

            switch (spawnType)
            {
                case SpawnType.Burst:
                    SetupSpawn(spawnTarget);
                    break;
                case SpawnType.Periodic:
                    StartCoroutine(SpawnPeriodic_Coroutine(spawnTarget));
                    break;
            }
        }

        void SetupSpawn(Vector3 spawnTarget)
        {
            switch (movementType)
            {
                case MovementType.Static:
                    var instance = Instantiate(particlesPrefab, spawnTarget, Quaternion.identity);
                    Destroy(instance, lifeTime);
                    break;
                case MovementType.Movement:
                    var movingInstance = Instantiate(particlesPrefab, transform.position, Quaternion.identity);
                    movingInstance.transform.DOMove(spawnTarget, lifeTime).SetEase(moveCurve).onComplete += () => StartCoroutine(Destroy_Coroutine(movingInstance));
                    break;
            }
        }

        IEnumerator Destroy_Coroutine(GameObject instance)
        {
            // Without a ParticleSystem on the root there is nothing to wait for, so the instance
            // is destroyed as soon as the tween ends.
            if (!instance.TryGetComponent(out ParticleSystem particles))
            {
                Destroy(instance);
                yield break;
            }
            while (particles.isPlaying)
            {
                yield return null;
            }
            Destroy(instance);
        }

        IEnumerator SpawnPeriodic_Coroutine(Vector3 spawnPosition)
        {
            int amount = 0;
            // One wait object is reused, so the delay stays at the value it had when the coroutine
            // started.
            WaitForSeconds waits = new WaitForSeconds(periodicDelay);
            // The <= test spawns periodicAmount + 1 times: with 2, spawns happen after 0, 1 and 2
            // delays.
            while (amount <= periodicAmount)
            {
                SetupSpawn(spawnPosition);
                amount++;

                yield return waits;
            }
        }
    }
}
