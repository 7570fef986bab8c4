/* Stand-in for the native filter library actionfliter that AnimationMgr loads through DllImport.
 * 骨骼点数据加权滤波: a weighted filter of one frame of 15 joints times xyz, which keeps its previous
 * result between calls. */
#define FLOATS 45

static float previous[FLOATS];
static int has_previous = 0;
static int weight = 2;

void SetWeightIndex(int value)
{
    weight = value < 1 ? 1 : value;
}

int ActionDataFliter(const float *frame, float *result)
{
    for (int i = 0; i < FLOATS; i++) {
        result[i] = has_previous ? (frame[i] + (weight - 1) * previous[i]) / weight : frame[i];
        previous[i] = result[i];
    }
    has_previous = 1;
    return FLOATS;
}
