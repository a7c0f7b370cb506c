/*
 * Pins an object to its starting local position while its Rigidbody2D stays dynamic, and raises
 * its mass to that of the heaviest line body touching it. Start caches the position and original
 * mass. Every FixedUpdate, Update and LateUpdate then zeroes the velocity and puts the object back
 * in place. The collision handlers keep a mass-sorted list of touching FastLineRendererController
 * objects heavier than the original mass, and copy the last one's mass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreezePosition : MonoBehaviour
{
    private static Vector2 VELOCITY = new Vector2(0, 0);

    private Vector3 orgLocalPos;
    private Transform tr;
    private Rigidbody2D rigid;
    private float orgMass;
    private List<FastLineRendererController> collisions = new List<FastLineRendererController>();

    // Use this for initialization
    void Start()
    {
        tr = transform;
        orgLocalPos = tr.localPosition;
        rigid = GetComponent<Rigidbody2D>();
        this.orgMass = this.rigid.mass;
    }

    private void FixedUpdate()
    {
        UpdatePosition();
    }
    void Update()
    {
        UpdatePosition();
    }
    private void LateUpdate()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        // Does nothing until Start has found a Rigidbody2D.
        if (rigid)
        {
            rigid.velocity = VELOCITY;
            rigid.isKinematic = false;
            tr.localPosition = orgLocalPos;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        FastLineRendererController line = collision.collider.GetComponent<FastLineRendererController>();
        // The line component may sit on the collider's own object or on its parent.
        if (line == null && collision.collider.transform.parent)
            line = collision.collider.transform.parent.GetComponent<FastLineRendererController>();

        if (line)
        {
            Rigidbody2D lineRigidbody = line.GetComponent<Rigidbody2D>();
            if (lineRigidbody.mass > this.orgMass && !this.collisions.Contains(line))
            {
                this.collisions.Add(line);
                this.collisions.Sort(SortLines);
            }
            // If no heavier line is tracked, the list is empty, so index -1 throws and the empty
            // catch leaves the mass unchanged.
            try
            {
                this.rigid.mass = this.collisions[this.collisions.Count - 1].GetComponent<Rigidbody2D>().mass;
            }
            catch(Exception)
            {
            }
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        FastLineRendererController line = collision.collider.GetComponent<FastLineRendererController>();
        if (line == null && collision.collider.transform.parent)
            line = collision.collider.transform.parent.GetComponent<FastLineRendererController>();

        if (line && this.collisions.Contains(line))
        {
            this.collisions.Remove(line);
            try
            {
                // Example: with tracked masses 3 and 7 and an original mass of 2, losing the 7
                // sets the mass to 3, and losing the 3 as well restores 2.
                if (this.collisions.Count > 0)
                    this.rigid.mass = this.collisions[this.collisions.Count - 1].GetComponent<Rigidbody2D>().mass;
                else
                    this.rigid.mass = this.orgMass;
            }
            catch (Exception)
            {
                this.rigid.mass = this.orgMass;
            }
        }
    }

    /// <summary>
    /// Sorts by ascending mass, so the last entry is the heaviest.
    /// </summary>
    private int SortLines(FastLineRendererController line1, FastLineRendererController line2)
    {
        Rigidbody2D rigid1 = line1.GetComponent<Rigidbody2D>();
        Rigidbody2D rigid2 = line2.GetComponent<Rigidbody2D>();

        return rigid1.mass.CompareTo(rigid2.mass);
    }
}
