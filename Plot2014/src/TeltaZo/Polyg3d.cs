using System;
using System.Collections;
using System.Collections.Generic;

namespace TeltaZo
{
	/// <summary>
	/// Полигон в трехмерном пространстве
	/// </summary>
	[Serialize("TeltaZo.Polyg3d", null, true, int.MaxValue, false, 0, false, false, false)]
	[AlternateNames("TeltaZo.TPolyg3d")]
	public partial class Polyg3d : List <Point3d>, ISerializable, IAssignable < Polyg3d >
	{
		private bool mClosed;
		private bool mFilled;

		[Serialize("Closed", false, true, int.MaxValue, false, 0, false, false, false)]
		public bool closed {get => mClosed; set
			{
			mClosed = value;
			if (!value) mFilled = false;
			}
		}
	
		[Serialize("Filled", false, true, int.MaxValue, false, 0, false, false, false)]
		public bool filled { get => mFilled; set 
				{
					mFilled = value;
					if (value) mClosed = true;
				} 
			}

		/// <summary>
		/// Есть ли вершины вне плоскости XY?
		/// </summary>
		public bool is3d {
			get {
				foreach (var p in this) {
					if (Math.Abs(p.z) >= 1e-8) return true;
					}
				return false;
				}
			}
		/// <summary>
		/// вернуть кол-во вершин
		/// </summary>
		public int count {get {return Count;}}

		/// <summary>
		/// Замкнуть или нет
		/// </summary>
		/// <returns>Объект-полигон</returns>
		public Polyg3d SetClosed(bool value) {
			closed = value;
			return this;
			}
		/// <summary>
		/// Заполнить или нет
		/// </summary>
		/// <returns>Объект-полигон</returns>
		public Polyg3d SetFilled(bool value) {
			filled = value;
			return this;
			}

		/// <summary>
		/// Копия полигона
		/// </summary>
		/// <returns>Новый полигон</returns>
		public Polyg3d Clone() {
			Polyg3d res = new Polyg3d();
			res.mFilled = filled;
			res.mClosed = closed;
			foreach (var p in this) res.Add(p);
			return res;
			}

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public Polyg3d () {}
		/// <summary>
		/// Конструктор по размеру
		/// </summary>
		/// <param name="Size">количество элементов</param>
		public Polyg3d(int Size) 
			{
			for (int i = 0; i < Size; i++) 
				Add(new Point3d());
			}
		/// <summary>
		/// Конструктор копирования
		/// </summary>
		/// <param name="polyg">копируемый полигон</param>
		public Polyg3d(Polyg3d polyg) 
			{
			mClosed = polyg.closed;
			mFilled = polyg.filled;
			foreach (var p in polyg) Add(new Point3d(p));
			}
		/// <summary>
		/// Копия полигона с заданными признаками
		/// </summary>
		/// <param name="p">полигон</param>
		/// <param name="Closed">результат будет замкнут</param>
		/// <param name="Filled">результат будет заполнен</param>
		public Polyg3d(Polyg3d p, bool Closed, bool Filled) : this (p) 
			{
			mClosed = Closed;
			mFilled = Filled;
			}
		/// <summary>
		/// Линия
		/// </summary>
		public Polyg3d(Line3d l) : base ()
			{

			}
		/// <summary>
		///  Конструирует объект из плоского полигона с z = 0
		/// </summary>
		/// <param name="p">Тонкий полигон</param>
		public Polyg3d (Polyg2d p) : this (p, 0) {}

		/// <summary>
		/// Конструирует объект из плоского полигона путем перевода в трехмерное пространство с добавлением на всех точках z-координаты
		/// </summary>
		/// <param name="pol">Тонкий полигон</param>
		/// <param name="z">z-координата</param>
		public Polyg3d (Polyg2d pol, double z) 
			{
			mFilled = pol.filled; mClosed = pol.closed;
			for (int i = 0; i < pol.count; i++)
				Add(new Point3d(pol[i], z));
			}
		/// <summary>
		/// создание на базе перечислителя
		/// </summary>
		/// <param name="points"></param>
		/// <param name="closed"></param>
		/// <param name="filled"></param>
		public Polyg3d(IEnumerable <Point3d> points, bool closed = false, bool filled = false) : base (points) 
			{
			this.closed = closed || filled;
			this.filled = filled;
			}

		/// <summary>
		/// Конвертация тонкого полигона в полигон
		/// </summary>
		/// <param name="p">Тонкий полигон</param>
		/// <returns>Трехмерный полигон</returns>
		public static explicit operator Polyg3d(Polyg2d p) { return new Polyg3d (p); }

		/// <summary>
		/// Заменяет данный полигон на другой
		/// </summary>
		/// <param name="o">Другой полигон</param>
		public void Assign(Polyg3d o) 
			{
			this.Clear();
			AddRange(o);
			mClosed = o.closed;
			mFilled = o.filled;
			}
		/// <summary> Добавить точку к полигону </summary>
		/// <param name="p">Точка</param>
		/// <returns></returns>
		public Polyg3d Add(Point3d p) {return Add(p.x, p.y, p.z); }
		/// <summary> Добавить точку к полигону относительно предыдущей </summary>
		/// <param name="p">Приращение координат</param>
		/// <returns></returns>
		public Polyg3d AddRel(Point3d p) {return AddRel(p.x, p.y, p.z); }
		/// <summary> Добавить точку к полигону относительно предыдущей </summary>
		/// <param name="x">Приращение по Х</param>
		/// <param name="y">Приращение по Y</param>
		/// <param name="z">Приращение по Z</param>
		/// <returns>Объект-полигон с новой точкой</returns>
		public Polyg3d AddRel(double x, double y, double z) 
			{
			Point3d p = this[Count - 1];
			Add (p.x + x, p.y + y, p.z + z);
			return this;
			}
		/// <summary>
		/// Добавить другой полигон к полигону 
		/// </summary>
		/// <param name="pol">Другой полигон</param>
		/// <returns></returns>
		public Polyg3d Add(Polyg3d pol) 
			{
			foreach (var p in pol) Add(p);
			return this;
			}
		/// <summary>
		/// Добавить линию к полигону
		/// </summary>
		/// <param name="l">Линия</param>
		/// <returns></returns>
		public Polyg3d Add(Line3d l) {
			Add(l.from);
			Add(l.to);
			return this;
			}
		/// <summary>
		/// Добавить точку к полигону 
		/// </summary>
		/// <param name="x">x-координата добавляемой точки</param>
		/// <param name="y">y-координата добавляемой точки</param>
		/// <param name="z">z-координата добавляемой точки</param>
		/// <returns></returns>
		public Polyg3d Add(double x, double y, double z = 0) {
			base.Add(new Point3d (x, y, z));
			return this;
			}
		/// <summary>
		/// Перевод трехмерного полигона в тонкий полигон плоскости XY
		/// </summary>
		/// <returns>Тонкий полигон</returns>
		public Polyg2d To2d() {
			return new Polyg2d (this);
			}
		/// <summary>
		/// ПРедставляет контур как блужданье по равномерной решетке
		/// </summary>
		/// <param name="p">Начало (конец)</param>
		/// <param name="Step">Длина шага</param>
		/// <param name="Turbolence">Максимальноe отклонение от оригинала</param>
		/// <returns>Сама фигура</returns>
		public Polyg3d AddRandom(Point3d p, double Step, double Turbolence) {
			if (Count == 0) return Add(p);
			Polyg3d contour = new Polyg3d();
			contour.Add(SirioUti.GetRight<Point3d>(this, 0));//последняя точка фигуры
			contour.Add(p);//направление к заданной точке
			contour = contour.Random(Step, Turbolence);//Блужданье
			contour.RemoveAt(0);
			return Add(contour);//Добавляем блуждание к текущей фигуре 
			}
		/// <summary>
		/// ПРедставляет контур как блужданье по равномерной решетке
		/// </summary>
		/// <param name="x">Координата х-начала (конца)</param>
		/// <param name="y">Координата y-начала (конца)</param>
		/// <param name="Step">Длина шага</param>
		/// <param name="Turbolence">Максимальноe отклонение от оригинала</param>
		public void AddRandom(double x, double y, double Step, double Turbolence) { AddRandom(new Point3d(x, y, 0), Step, Turbolence); }
		/// <summary>
		/// ПРедставляет контур как блужданье по равномерной решетке
		/// </summary>
		/// <param name="x">Координата х-начала (конца)</param>
		/// <param name="y">Координата y-начала (конца)</param>
		/// <param name="z">Координата z-начала (конца)</param>
		/// <param name="Step">Длина шага</param>
		/// <param name="Turbolence">Максимальноe отклонение от оригинала</param>
		public void AddRandom(double x, double y, double z, double Step, double Turbolence) { AddRandom(new Point3d(x, y, z), Step, Turbolence);}
		/// <summary>
		/// Залить полигон
		/// </summary>
		/// <param name="filled">Установка обратно</param>
		/// <returns></returns>
		public Polyg3d GetFilled(bool filled = true) {
			this.filled = filled;
			return this;
			}
		/// <summary>
		/// Замкнуть полигон
		/// </summary>
		/// <param name="closed">Порвать</param>
		/// <returns></returns>
		public Polyg3d GetClosed(bool closed = true) {
			this.closed = closed;
			return this;
			}
		
		/// <summary>
		/// Полигон лежит в одной плоскости?
		/// </summary>
		public bool isPlanar  {
			get {
				if (Count < 3) return false;
				Plane Pl = new Plane(this);
				if (!Pl.valid) return false;
				foreach (var p in this) 
					if (Pl.Distance(p) > 1e-8) return false;
				return true;
				}
			}
		/// <summary>
		/// Полигон имеет собственные пересечения? 
		/// </summary>
		public bool selfIntersecting { 
			get {
				//Всего меньше 3 -- быть не может
				if (Count < 3) return false;
				Plane pl = new Plane(this);
				if (!pl.valid) return false;
				Transform3d Transf = Transform3d.ToPlane(pl.normal);
				List <Line2d> saveSegm = new List <Line2d>();
				foreach (var Segment in lines) {
					Line2d SegmentCurrent = (Segment * Transf).To2d();
					foreach (var eachSeg in saveSegm) {
						//Если концы отрезков касаются друг друга, пару пропускаем
						if (Point2d.Distance(eachSeg.from, SegmentCurrent.from) < 1e-8
							|| Point2d.Distance(eachSeg.from, SegmentCurrent.to) < 1e-8
							|| Point2d.Distance(eachSeg.to, SegmentCurrent.from) < 1e-8
							|| Point2d.Distance(eachSeg.to, SegmentCurrent.to) < 1e-8)
							continue;//Переходим к следующей паре отрезков
						if (Line2d.Intersection(SegmentCurrent, eachSeg) != null)
							return true;//Здесь только, если есть пересечения 
						}
					saveSegm.Add(SegmentCurrent);
					}
				return false;
				}
			}
		/// <summary>Сортировка наоборот</summary>
		public void Invert() {
			int i2 = Count / 2;
			for (int i = 0; i < i2; i++) {
				Point3d p = this[i];
				this[i] = this[Count - 1 - i];
				this[Count - 1 - i] = p;
				}
			}
		/// <summary>
		/// Возвращает полигон в обратном порядке
		/// </summary>
		/// <returns>Возвращает полигон</returns>
		public Polyg3d Inverted() {
			Polyg3d res = Clone();
			res.Invert();
			return res;
			}

		/// <summary>
		/// Три наиболее удаленные друг от друга вершины полигона
		/// </summary>
		/// <param name="p1">Первая вершина</param>
		/// <param name="p2">Вершина, наиболее удаленная от первой</param>
		/// <param name="p3">Вершина, наиболее удаленная от линии p1-p2</param>
		public void Independent(out Point3d p1, out Point3d p2, out Point3d p3) {
			p1 = Defs.Null; p2 = Defs.Null; p3 = Defs.Null;
			if (Count > 0) 
				{
				p1 = this[0];
				int p2Index = -1, p3Index = -1;
				double max = 0;
				for (int i = 1; i < Count; i++) {
					Point3d p = this[i];
					double d = Point3d.Distance(p, p1);
					if (p2Index < 0 || d > max + 1e-8) {
						p2Index = i; 
						p2 = p;
						max = d;
						}
					}
				max = 0;
				Line3d l = new Line3d(p1, p2);
				for (int i = 1; i < Count; i++) 
					if (i != p2Index) 
						{
						Point3d p = this[i];
						double d = l.Distance(p);
						if (p3Index < 0 || d > max + 1e-8) 
							{
							p3Index = i;
							p3 = p;
							max = d;
							}
						}
				}
			}
		/// <summary>
		/// Нормализует полигон, т.е. удаляет совпадающие вершины и лишнюю коллинеарность. Редуцирует полигон
		/// </summary>
		public void Normalize() {
			int Cnt = Count;
			for (int i = 0; i < Cnt - 1; i++) 
				if (Point3d.Distance(this[i], this[i + 1]) < 1e-8) {
					RemoveAt (i);
					Cnt--; i--;
					}
			if (closed) Cnt ++;
			for (int i = 1; i < Cnt - 1; i++) {
				Line3d t = new Line3d(this[i - 1], this[i]);
				Line3d ti = new Line3d(this[i], this[(i + 1) % Count]);
				if (Line3d.Collinear(t, ti)) {
					RemoveAt (i);
					Cnt--; i--;
					}
				}
			}
		/// <summary>
		/// Возвращает нормализованный полигон на основе данного полигона
		/// </summary>
		public Polyg3d Normalized() {
			Polyg3d res = Clone();
			res.Normalize();
		return res;
			}
		/// <summary>
		/// Закруглить углы полигона 
		/// </summary>
		/// <param name="CornerRadius">Радиус скатывания угла</param>
		public Polyg3d RoundCorners(double CornerRadius){
			Polyg3d pol = Normalized();
			int nc = pol.Count;
			
			if (nc < 3) return pol;
			//Для первого и последнего: радиус не уменьшается 
			Polyg3d res = new Polyg3d(); res.Add(pol[0]);
			for (int i = 1; i < nc - 1; i++) {
				Line3d l1 = new Line3d(pol[i], pol[i - 1]), l2 = new Line3d(pol[i], pol[i + 1]);
				if (l1.length < CornerRadius || l2.length < CornerRadius) {
					res.Add(l1.from);
					continue;
					}
				
				List <Point3d> control = new List <Point3d>();
				control.Add(l1.PointAt(CornerRadius));
				control.Add(l1.from);
				control.Add(l2.PointAt(CornerRadius));
				
				res.Add(Bezier(control, 10));
				}
			res.Add(pol[nc - 1]);
			return res;
			}
		/// <summary>
		/// Представить контур как блуждающий по равномерной решетке
		/// </summary>
		/// <param name="Step">Длина шага</param>
		/// <param name="Turbolence">Максимальноe отклонение от оригинала</param>
		/// <returns>Сгенерированный контур</returns>
		public Polyg3d Random(double Step, double Turbolence) {
			if (Count < 2) return this;
			Polyg3d res = new Polyg3d();
			res.filled = this.filled;
			res.closed = this.closed;
			int n = Count;
			int k = closed ? n : n - 1;
			if (!closed) res.Add(this[0]);
			for (int i = 0; i < k; i++)
				AddWalk(new Line3d(this[i], this[(i + 1) % n]), res);
			return res;

			//Блуждание вдоль отрезка
			void AddWalk(Line3d l, Polyg3d Polyg)
				{
				System.Random rnd = new System.Random(0);
				Transform3d T = Transform3d.ToPlane(l.to - l.from).Inverted() * Transform3d.Translation(l.from);
				double magn = l.length;
				if (magn < Step || Step < 1e-8)
					{
					Polyg.Add(l.to);
					return;
					}
				Point3d v = new Point3d();
				v.z = Step;
				while (v.z < magn)
					{
					v.x = Turbolence * (rnd.NextDouble() - 0.5);
					v.y = Turbolence * (rnd.NextDouble() - 0.5);
					Polyg.Add(v * T);
					v.z = v.z + Step;
					}
				Polyg.Add(l.to);
				}
			}
		/// <summary>
		/// Нормаль к плоскости полигона
		/// </summary>
		public Point3d normal { get
			{
			Point3d a, b, c;
			Independent(out a, out b, out c);
			if (a == null || b == null || c == null) return Defs.Null;
			return Point3d.Cross(b - a, c - a).Normalized();
			}
		}
		/// <summary>
		/// Построить тонкий полигон в плоскости полигона,
		/// с ИГРЕКОМ вдоль заданной оси 
		/// </summary>
		/// <returns></returns>
		public Polyg2d Polyg2d(Point3d normal = null) {
			if (Count == 0) return new Polyg2d();
			Point3d n = normal != null ? normal : this.normal;
			if (n == null) return new Polyg2d();
			return (this * Transform3d.ToPlane(n)).To2d();
			}
		/// <summary>Площадь полигона в его плоскости по модулю</summary>
		public double AbsArea(Point3d normal = null) {
			return Polyg2d(normal).AbsArea();
			}
		/// <summary>Площадь полигона в его плоскости со знаком</summary>
		public double SgnArea(Point3d normal = null) {
			return Polyg2d(normal).SgnArea();
			}
		/// <summary>
		/// Возвращает полигон, смещенный на вектор p
		/// </summary>
		/// <param name="polyg">Полигон</param>
		/// <param name="value">Вектор сдвига</param>
		/// <returns>Смещенный полигон</returns>
		public static Polyg3d operator +(Polyg3d polyg, Point3d value) {
			Polyg3d res = new Polyg3d();
			foreach (var p in polyg) res.Add(p + value);
			res.closed = polyg.closed;
			res.filled = polyg.filled;
			return res;
			}
		/// <summary>
		/// Возвращает полигон, смещенный на вектор -p
		/// </summary>
		/// <param name="polyg">Полигон</param>
		/// <param name="value">Вектор сдвига</param>
		/// <returns>Смещенный полигон</returns>
		public static Polyg3d operator -(Polyg3d polyg, Point3d value) {
			Polyg3d res = new Polyg3d();
			foreach (var p in polyg) res.Add(p - value);
			res.closed = polyg.closed;
			res.filled = polyg.filled;
			return res;
			}

		public override string ToString() {
			string s = string.Format(StringResources.Get(1517), Count);
			for (int i = 0; i < Count; i++) {
				Point3d p = this[i];
				s = s + StringResources.Get(1532) + 
					(p != null ? 
					p.ToString()
					: StringResources.Get(1539));
				s = s + StringResources.Get(1552);
				}
			return s;
			}
		
		/// <summary> Минимальный ограничивающий параллелепипед  
		/// </summary>
		/// <returns> Задающий им класс Box3d</returns>
		public Box3d bounds { get {
			if (Count == 0) return Defs.Null;
			Box3d b = Defs.Null;
			foreach (var v in this)
				b = Box3d.Union(b, v);
			return b;
			}}

		/// <summary>геометрический центр полигона 
		/// (в трехмерном пространстве) 
		/// </summary>
		public Point3d mid {get { 
			if (Count != 0) return bounds.mid;
			return Defs.Null;
			}}

		/// <summary>
		/// Стороны полигона
		/// </summary>
		public IEnumerable <Line3d> lines { get
			{
			if (Count < 2) yield break;
			Point3d prev = this[0];
			for (int i = 1; i <= (closed ? Count : Count - 1); i++) {
				Point3d p = this[i % Count];
				yield return new Line3d(p, prev);
				prev = p;
				}
			}}

		/// <summary>
		/// Увеличить или уменьшить полигон на величину delta смещением каждого лежащего в плоскости ребра по внешней нормали
		/// </summary>
		/// <param name="delta">Величина смещения</param>
		/// <param name="validate">если true и полигон сходится так, что все вершины сливаются,
		/// то вершины не сливаются в одну, а равномерно расставляются на
		/// прямой, параллельной направлению смещения</param>
		public void Expand(double delta, bool validate = true) {
			Assign(Expanded(delta, validate));
			}

		/// <summary>
		/// Вернуть увеличенный или уменьшенный на величину delta полигон, полученный смещением каждого лежащего в плоскости ребра по внешней нормали
		/// </summary>
		/// <param name="delta">Величина смещения</param>
		/// <param name="validate">если true и полигон сходится так, что все вершины сливаются,
		/// то вершины не сливаются в одну, а равномерно расставляются на
		/// прямой, параллельной направлению смещения</param>
		/// <returns>Расширенный полигон</returns>
		public Polyg3d Expanded(double delta, bool validate = true) {
			Transform3d TransfB = Transform3d.ToPlane(new Plane(this).normal);
			Polyg3d res = this * TransfB;//нормальные координаты на плоскости
			return new Polyg3d(
				res.To2d().Expanded(delta, validate),
				res[0].z//z-координата
				) * TransfB.Inverted();
			}
		/// <summary>Проверить, выпуклый ли полигон
		/// Проверка ориентированности полигона не реализована!!!
		/// </summary>
		public bool isConvex {get
			{
			Point3d m2 = null;//предыдущая нормаль
			
			Point3d m1 = null;//предыдущий вектор
			
			foreach (var side in this.lines) {
				Point3d direction = (side.to - side.from).Normalized();//текущий вектор
				if (m1 != null) {
					Point3d turnNormal = Point3d.Cross(m1, direction).Normalized();//текущая нормаль
					if (m2 != null) 
						if (Point3d.Distance(m2, turnNormal) > 1e-8) return false;
					m2 = turnNormal;
					}
				m1 = direction;
				}

			return true;
			}}
		/// <summary>Вернуть множество выпуклых полигонов - фрагментов текущего, не перекрывающихся между собой</summary>
		public IEnumerable < Polyg3d > toConvex { get
			{
			if (Count > 3 && !isConvex) 
				{
				foreach (var pp in ConvexDecomposition.Split(this)) 
					yield return pp;
				yield break;
				}
			yield return this;
			}}
		/// <summary>
		/// Вернуть множество полигонов-треугольников, составляющих данный полигон
		/// </summary>
		public IEnumerable <Polyg3d> toTriangles { get
			{
			if (Count <= 3) 
				{
				yield return this;
				yield break;
				}
				
			Plane Pl = new Plane(this);
			if (!Pl.valid) yield break;
			Point3d plane_normal = Pl.normal;
			Transform3d Transform = Transform3d.ToPlane(plane_normal);
			Transform3d back_Transform = Transform.Inverted();
			Polyg3d all = this * Transform;//нормальные координаты на плоскости
			GenericPolyg gp = new GenericPolyg(all.To2d());
			List <Point3d> points = new List <Point3d>();
			List <Point2d> vertices;
			List <Three<int>> data;
			gp.Triangulate(out vertices, out data);
			foreach (var v in vertices) 
					{ Point3d s = new Point3d(v, all[0].z) * back_Transform;
						points.Add(s);
					}
			foreach (var triangle in data) 
					{ 
						Polyg3d trianglePolyg = new Polyg3d();
						trianglePolyg.Add(points[triangle.v1]);
						trianglePolyg.Add(points[triangle.v2]);
						trianglePolyg.Add(points[triangle.v3]);
						trianglePolyg.filled = this.filled;
						trianglePolyg.closed = true;
						yield return trianglePolyg;
				}
			}}
		/// <summary>
		/// Триангуляция 
		/// Вычислить треугольники, составляющие данный полигон
		/// </summary>
		/// <returns>
		/// индексы вершин треугольников
		/// </returns>
		public IEnumerable <Polyg2d.Triangle> toTriangleIndexes { get
			{
			if (Count < 3) yield break;
			if (Count == 3) 
				{
				yield return new Polyg2d.Triangle { i1 = 0, i2 = 1, i3 = 2 };
				yield break;
				}
			
			Plane Pl = new Plane(this);
			if (!Pl.valid) yield break;
			Point3d plane_normal = Pl.normal;
			Transform3d Transform = Transform3d.ToPlane(plane_normal);
			Transform3d back_Transform = Transform.Inverted();
			Polyg3d all = this * Transform;//нормальные координаты на плоскости
			
			GenericPolyg gp = new GenericPolyg(all.To2d());
			List <Point3d> points = new List <Point3d>();
			List <Point2d> vertices;
			List <Three<int>> data;
			gp.Triangulate(out vertices, out data);
			foreach (var v in vertices) 
					{ Point3d s = new Point3d(v, all[0].z) * back_Transform;
						points.Add(s);
					}
			foreach (var triangle in data) 
					{ 
						yield return new Polyg2d.Triangle { i1 = triangle.v1, i2 = triangle.v2, i3 = triangle.v3 };
					}
			}}
		/// <summary>
		/// Площадь полигона в его плоскости (со знаком)
		/// </summary>
		/// <returns>Площадь полигонa</returns>
		public double area {get
			{
			if (Count < 3) return 0;
			Plane Pl = new Plane(this);
			if (!Pl.valid) return 0;
			Transform3d Transf = Transform3d.ToPlane(Pl.normal);
			return (this * Transf).To2d().SgnArea();
			}}
		/// <summary>
		/// Проверяет, попадает ли точка внутрь полигона
		/// </summary>
		/// <param name="p">Проверяемая точка</param>
		/// <returns><c>true</c>, если попадает, 
		/// <c>false</c> в противном случае</returns>
		public bool IsInside(Point3d p)
			{
			Point3d angleSum = new Point3d();
			for (int i = 0; i < Count; i++)
				{
				Point3d l1p = p - this[i], l2p = p - this[(i + 1) % Count];
				Point3d weightedNormal = Point3d.Cross(l1p, l2p);
				weightedNormal.Normalize();
				weightedNormal = weightedNormal * Math.Acos(Point3d.CosAngle(l1p, l2p));
				angleSum = angleSum + weightedNormal;
				}
			return angleSum.length > Math.PI;
			}

		#region ISerializable
		/// <summary>Чтение</summary>
		public void Read(ISerializerReader reader)
		{
			Clear();
			foreach (SerializableChildDef el in reader.Children)
				if (el.Name == StringResources.Get(1978)) Add(el.Read<Point3d>());
		}
		/// <summary>Запись</summary>
		public void Write(ISerializerWriter writer)
		{
			foreach (var point in this) 
				writer.Write(StringResources.Get(1978), point, false);
		}
		#endregion

		/// <summary>
		/// Точка кривой Безье для заданного параметра
		/// </summary>
		private static Point3d BezierPoint(List<Point3d> Points, double t)
			{
			int count = Points.Count;
			if (t < 1e-8) return Points[0];
			if (t >= 1 - 1e-8) return Points[count - 1];

			double tPower = 1, oneMinusTPower = Math.Pow(1 - t, count - 1);
			Point3d v = new Point3d();
			for (int i = 0; i < count; i++)
				{
				int a = count - 1;
				int b = i, c = count - i - 1;

				double weight = tPower * oneMinusTPower;
				tPower *= t;
				oneMinusTPower /= 1 - t;
				while (a >= 1)
					{
					weight *= a--;
					if (b > 1) { weight /= b--; }
					if (c > 1) { weight /= c--; }
					}
				Point3d pt = Points[i];
				v.x = v.x + pt.x * weight;
				v.y = v.y + pt.y * weight;
				v.z = v.z + pt.z * weight;
				}

			return v;
			}
		/// <summary>
		/// Метод для генератора точек Безье
		/// </summary>
		/// <param name="vControl">Контрольные точки (vControls[0], vControls[1], vControls[2],..)</param>
		/// <param name="num_output">Число выводимых точек (num_output>0) или коэффициент (&lt;0)</param>
		/// <returns>Полигон задающий контур</returns>
		public static Polyg3d Bezier(List <Point3d> vControl, int num_output) {
			int num_control = vControl.Count;
			if (num_output < 0) 
				num_output = -num_control * num_output;
			Polyg3d pol = new Polyg3d();
			for (int i = 0; i < num_output; i++)
				{
				double j = (double)i / (double)(num_output - 1);//при первом найдется первая точка
				pol.Add(BezierPoint(vControl, j));
				}
			return pol;
			}

		/// <summary>
		/// Преобразовывает полигон с учетом заданной трансформации
		/// </summary>
		/// <param name="pol">Полигон</param>
		/// <param name="Transf">Трансформация</param>
		/// <returns>Полигон после трансформации</returns>
		public static Polyg3d operator *(Polyg3d pol, Transform3d Transf)
			{
			Polyg3d result = new Polyg3d();
			foreach (var v in pol) 
					{ result.Add(v * Transf); 
					}
			result.filled = pol.filled; result.closed = pol.closed; return result;
			}

		}

	}
