/*
 * One box trigger along a straight piece of the wave; it forwards its trigger events to a
 * WaveCollision manager if one is set, and Initialize fits the box between two points.
 */
using UnityEngine;

namespace EkgMinigame
{
    public class WaveColliderBit : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider2D Collider2D;

        [SerializeField]
        private WaveCollision Manager;

        public void OnTriggerEnter2D(Collider2D collision)
        {
            Manager?.OnTriggerEnter2D(collision);
        }

        public void OnTriggerExit2D(Collider2D collision)
        {
            Manager?.OnTriggerExit2D(collision);
        }


        public void Initialize(Vector2 startPoint, Vector2 endPoint, float size, float horizontalScale = 1)
        {
            transform.localPosition = (startPoint + endPoint)/2;
            // Aligning transform.right with the segment lays the box's width along it. Start (0,0)
            // and end (30,40) give center (15,20) and width 50 times horizontalScale, with size as
            // the thickness.
            transform.right = (endPoint - startPoint).normalized;
            Collider2D.size = new Vector2(Vector2.Distance(startPoint, endPoint) * horizontalScale, size);
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
    }  
}
