/// <summary>
/// Tracks a noisy value with a two-gain predictor. Reset must come first to seed position and
/// prediction, and SetCutoff sets the gains: for a cutoff of 0.1, positionGain is about 0.1414 and
/// velocityGain is 0.01. Each Update moves the position to the last prediction, measures the
/// residual against it, advances the prediction by residual times positionGain plus velocity, then
/// corrects the velocity by residual times velocityGain.
/// </summary>
internal sealed class SmoothingFilter
{
    private double positionGain;
    private double velocityGain;
    private double predicted;
    private double velocity;
    private double residual;
    private double position;

    public SmoothingFilter()
    {
    }

    public void SetCutoff(double cutoff)
    {
        positionGain = 1.4142135623730951 * cutoff;
        velocityGain = cutoff * cutoff;
    }

    public void Reset(double position, double velocity)
    {
        this.position = position;
        predicted = position + velocity;
        this.velocity = velocity;
        residual = 0d;
    }

    public void Update(double measurement)
    {
        position = predicted;
        residual = measurement - predicted;
        predicted += residual * positionGain + velocity;
        velocity += residual * velocityGain;
    }

    public double GetPosition()
    {
        return position;
    }

    public double GetPredicted()
    {
        return predicted;
    }

    public double GetResidual()
    {
        return residual;
    }

    public double GetVelocity()
    {
        return velocity;
    }
}
