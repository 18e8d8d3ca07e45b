/*
 * Lays scenery end to end by reusing this object's child transforms. Start parks every child at x
 * = -2 × visible range in a free pool and places one piece. Each frame, Update places another
 * piece once the rabbit is within the visible range of the last end point, and returns the oldest
 * piece once it is more than that range behind. lastDecorPointX carries the chain from one
 * placement to the next.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RabbitFlight {
    class DecorationsController : ControllerBase
    {
        [SerializeField] private float _startGenerationPositionX = 50f;
        [SerializeField] private float _cameraVisibleDiapazoneX = 100f;
        [SerializeField] private float _minGapBetweenDecor = 20f;
        [SerializeField] private float _maxGapBetweenDecor = 30f;
        [SerializeField] private float _minZDepthDecor = 25f;
        [SerializeField] private float _maxZDepthDecor = 40f;
        [SerializeField] private float _rotateDecor = 20f;

        private List<Transform> activeDecorList;
        private List<Transform> freeDecorPool;
        private float lastDecorPointX;

        private void Start()
        {
            activeDecorList = new List<Transform>();
            freeDecorPool = new List<Transform>();
            lastDecorPointX = _startGenerationPositionX;
            foreach (Transform decoration in transform) {
                decoration.position = Vector3.right * -_cameraVisibleDiapazoneX * 2;
                freeDecorPool.Add(decoration);
            }
            getFreeDecorFromPool();
        }

        private void Update()
        {
            if(_rabbit.transform.localPosition.x + _cameraVisibleDiapazoneX > lastDecorPointX) {
                getFreeDecorFromPool();
            }
            // Measures against the oldest piece's pivot x, not its endPoint; at most one piece is
            // returned per frame.
            if(_rabbit.transform.localPosition.x - activeDecorList[0].position.x > _cameraVisibleDiapazoneX) {
                returnDecorToPool(activeDecorList[0]);
            }
        }

        private void getFreeDecorFromPool()
        {
            // The int Random.Range excludes its upper bound, so ids run 0..Count-2, and with one
            // free piece Range(0, 0) gives 0; an empty pool makes the indexing throw.
            int id = Random.Range(0, freeDecorPool.Count - 1);
            Transform decor = freeDecorPool[id];
            activeDecorList.Add(decor);
            freeDecorPool.RemoveAt(id);

            float zDepth = Random.Range(_minZDepthDecor, _maxZDepthDecor);
            CustomDecorZDepth customDecorZDepth = decor.GetComponent<CustomDecorZDepth>();

            if(customDecorZDepth != null) {
                zDepth = Random.Range(customDecorZDepth.minZDepth, customDecorZDepth.maxZDepth);
            }

            Transform decorStartPoint = decor.FindChild("startPoint");
            Transform decorEndPoint = decor.FindChild("endPoint");

            float rotateDecor = Random.Range(-_rotateDecor, _rotateDecor);
            decor.eulerAngles = Vector3.up * rotateDecor;

            // The piece is shifted so that its startPoint lands a random gap past the previous
            // end, ignoring rotation: last end 50, startPoint local x -10 and gap 25 give x = 85.
            decor.position = new Vector3(
                                lastDecorPointX - decorStartPoint.localPosition.x + Random.Range(_minGapBetweenDecor, _maxGapBetweenDecor),
                                0,
                                zDepth);

            // Read after the rotation and position are set, so the end point's world x includes
            // the Y rotation.
            lastDecorPointX = decorEndPoint.position.x;
        }

        private void returnDecorToPool(Transform decor)
        {
            // A returned piece keeps its position until it is drawn from the pool again.
            activeDecorList.Remove(decor);
            freeDecorPool.Add(decor);
        }
    }
}
