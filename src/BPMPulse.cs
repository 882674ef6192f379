/*
 * Pulses the selected colour channels of the shared material in time with a beat. Each frame
 * pulseAlpha is the absolute sine of a phase advancing at BPM/60 × PulsePerMeasure × 0.5 radians
 * per second. A value derived from it is written into each flagged r, g, b or a channel, either
 * smoothly or as a clipped pulse. Because sharedMaterial is written, all renderers using that
 * material pulse together.
 */
using UnityEngine;

[System.Serializable]
public class BPMPulse : MonoBehaviour {

	
	public float BPM = 227.0F;
	public float minAlpha = 0.8F;
	public float PulsePerMeasure = 4.0F;
	
	public bool r; public bool g; public bool b; public bool a;
	
	public bool smooth;
	public bool randomToggle;
	
	public float toggleThreshold = 0.5F;
		
	public float boost = 0.30F;
	
	public float pulseAlpha;

	float OneDividedBySixty = 1.0F / 60.0F;

	virtual public void Update () {
		
	 	// With the defaults the phase advances about 7.57 radians per second, so one full pulse
	 	// lasts about 0.42 seconds.
	 	pulseAlpha = Mathf.Abs((Mathf.Sin(((Time.time-BPM) * (BPM * OneDividedBySixty) * PulsePerMeasure)* 0.5F)));
	
		// Near each trough (pulseAlpha < 0.1), r, g and b each flip with probability 1 -
		// toggleThreshold, and this can happen on several frames of one trough.
		if(randomToggle) {
	 	if(pulseAlpha < 0.1F) {
	 		if(Random.value > toggleThreshold) { r = !r; }
	 		if(Random.value > toggleThreshold) { b = !b; }
	 		if(Random.value > toggleThreshold) { g = !g; }
	 	}
		}
	 	
		if(smooth) {
		
		if(r) {
		
			// Smooth mode maps pulseAlpha 0..1 linearly onto minAlpha..1 + boost; the defaults
			// give 0.8 at rest and 1.3 at the peak.
			float f = minAlpha + (1.0F - minAlpha + boost) * pulseAlpha;
			
			Color color = renderer.sharedMaterial.color;
			color.r = f;
			
			renderer.sharedMaterial.color = color;
		}
		if(g) {
			
			float f = minAlpha + (1.0F - minAlpha + boost) * pulseAlpha;
			
			Color color = renderer.sharedMaterial.color;
			color.g = f;
			
			renderer.sharedMaterial.color = color;
		}
		if(b) {
			
			float f = minAlpha + (1.0F - minAlpha + boost) * pulseAlpha;
			
			Color color = renderer.sharedMaterial.color;
			color.b = f;
			
			renderer.sharedMaterial.color = color;
		}
		if(a) {
			
			float f = minAlpha + (1.0F - minAlpha + boost) * pulseAlpha;
			
			Color color = renderer.sharedMaterial.color;
			color.a = f;
			
			renderer.sharedMaterial.color = color;
		}
		} else {
			if(r) {
			
			// Clipped mode holds the channel at minAlpha below it, and otherwise uses pulseAlpha ×
			// (1 + boost); the defaults jump from 0.8 to 1.04 at pulseAlpha 0.8 and peak at 1.3.
			float f = ((minAlpha <= pulseAlpha)) ? pulseAlpha * (1.0F + boost) : minAlpha;
			
			Color color = renderer.sharedMaterial.color;
			color.r = f;
			
			renderer.sharedMaterial.color = color;
		}
		if(g) {
			
			float f = ((minAlpha <= pulseAlpha)) ? pulseAlpha * (1.0F + boost) : minAlpha;
			
			Color color = renderer.sharedMaterial.color;
			color.g = f;
			
			renderer.sharedMaterial.color = color;
		}
		if(b) {
			
			float f = ((minAlpha <= pulseAlpha)) ? pulseAlpha * (1.0F + boost) : minAlpha;
			
			Color color = renderer.sharedMaterial.color;
			color.b = f;
			
			renderer.sharedMaterial.color = color;
		}
		if(a) {
			
			float f = ((minAlpha <= pulseAlpha)) ? pulseAlpha * (1.0F + boost) : minAlpha;
			
			Color color = renderer.sharedMaterial.color;
			color.a = f;
			
			renderer.sharedMaterial.color = color;
		}
		}
	
	}

}
